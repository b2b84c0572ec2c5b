/*
 * Builds a simple stress scene: on start it spawns NumberOfNPC objects at the origin, each showing
 * a yellow "@" at font size 96, centred. SpawnType 0 gives each object a TextMeshPro component,
 * while any other value gives it a legacy TextMesh drawn with TheFont, so the same scene can be
 * built with either text renderer.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType = 0;
        public int NumberOfNPC = 12;
        public Font TheFont;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // A zero or negative NumberOfNPC spawns nothing.
            for (int i = 0; i < NumberOfNPC; i++)
            {

                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // The renderer's material is set to the font's own material so the glyphs draw
                    // from that font's texture. TheFont must be assigned whenever SpawnType is
                    // nonzero and any objects are spawned.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }
        }
    }
}
