/*
 * Scrolls a RawImage's texture by shifting its UV rectangle every frame, and puts the offset back
 * to zero when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public sealed class UIBackgroundScroller : MonoBehaviour
    {
        [SerializeField] private float speed;
        [SerializeField] private Vector2 direction;
        [SerializeField] private RawImage image;

        private void Update()
        {
            // Unscaled time keeps the scroll moving while timeScale is zero.
            image.uvRect = new Rect(image.uvRect.position + direction.normalized * (speed * Time.unscaledDeltaTime),
                image.uvRect.size);
        }

        private void OnDisable()
        {
            image.uvRect = new Rect(Vector2.zero, image.uvRect.size);
        }
    }
}
