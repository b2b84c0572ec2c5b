// Stand-in for GameAnalytics: it sends nothing and prints that it was initialized.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => System.Console.WriteLine("GameAnalytics: initialized");
    }
}
