/*
 * Tints every Graphic on this object and its children toward a target colour, either permanently
 * through SetColor or as a timed flicker. The flicker snapshots the current colours and then
 * repeatedly lerps each graphic a random 25 to 75 percent toward the target. It waits rate seconds
 * between steps and restores the snapshot when the duration runs out.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public sealed class UIColorGroup : MonoBehaviour
    {
        [SerializeField] private Color targetColor = Color.red;
        
        private Graphic[] _graphics;
        private Color[] _originalColors;
        private Coroutine _flicker;

        private void Awake()
        {
            // The list is captured once, so graphics added later are not tinted.
            _graphics = GetComponents<Graphic>().Concat(GetComponentsInChildren<Graphic>()).ToArray();
            _originalColors = _graphics.Select(g => g.color).ToArray();
        }

        public void InterpolateColor(float duration, float rate)
        {
            // A flicker still running is stopped and its colours put back first, so the new one
            // does not read tinted colours as the originals.
            if (_flicker != null)
            {
                StopCoroutine(_flicker);
                ResetColors();
            }

            _flicker = StartCoroutine(InterpolateColorForTime(duration, rate));
        }

        public void SetColor(Color color)
        {
            for (var i = 0; i < _graphics.Length; i++)
            {
                _graphics[i].color = color;
            }
        }

        private IEnumerator InterpolateColorForTime(float duration, float rate)
        {
            // The colours are taken when the flicker starts rather than in Awake, so colours set
            // through SetColor become the ones that are restored.
            RefreshOriginalColors();

            while (duration > 0)
            {
                // One random t per step is shared by every graphic, so the whole group flickers
                // together.
                var t = Random.Range(0.25f, 0.75f);
                
                for (var i = 0; i < _graphics.Length; i++)
                {
                    _graphics[i].color = Color.Lerp(_originalColors[i], targetColor, t);
                }
                
                yield return new WaitForSeconds(rate);
                // Example: duration 1 and rate 0.3 leave 0.7, 0.4, 0.1 and then -0.2, which gives
                // four tints over about 1.2 seconds before the reset; a duration of zero or less
                // resets at once.
                duration -= rate;
            }
            
            ResetColors();
            _flicker = null;
        }

        private void RefreshOriginalColors()
        {
            for (var i = 0; i < _graphics.Length; i++)
            {
                _originalColors[i] = _graphics[i].color;
            }
        }

        private void ResetColors()
        {
            for (var i = 0; i < _graphics.Length; i++)
            {
                _graphics[i].color = _originalColors[i];
            }
        }
    }
}
