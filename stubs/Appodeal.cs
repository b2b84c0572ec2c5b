// Stand-in for the Appodeal ad service: it shows no ads and reaches no network, and prints what it is asked.
namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        static int types;

        public static void disableLocationPermissionCheck() { }

        public static void initialize(string appKey, int adTypes)
        {
            types = adTypes;
            System.Console.WriteLine("Appodeal: initialized with " + appKey + ", types " + adTypes);
        }

        public static bool isLoaded(int adType) => (types & adType) == adType;

        public static void show(int adType) => System.Console.WriteLine("Appodeal: show " + adType);

        public static void onResume() => System.Console.WriteLine("Appodeal: resumed");
    }
}
