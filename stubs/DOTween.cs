// Stand-in for DOTween: a tween that moves a transform's x frame by frame over game time.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves linearly and returns void; DOTween's DOMoveX returns a tweener and eases with
        /// OutQuad by default.
        /// </summary>
        public static void DOMoveX(this Transform target, float endValue, float duration) =>
            Engine.Run(Engine.tweens, target.gameObject, MoveX(target, endValue, duration));

        static IEnumerator MoveX(Transform target, float endValue, float duration)
        {
            float start = target.position.x;
            for (float elapsed = 0; elapsed < duration;)
            {
                yield return null;
                elapsed += Time.deltaTime;
                float x = start + (endValue - start) * System.Math.Min(1, elapsed / duration);
                target.position = new Vector3(x, target.position.y, target.position.z);
            }
        }
    }
}
