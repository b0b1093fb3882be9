/*
 * Shows an edge-of-screen arrow for each active hazard near or beyond the screen edge. Targets and
 * indicators are paired by index, so indicators needs at least as many entries as targets. Each
 * physics step maps a target's position to canvas coordinates centred on the middle and decides
 * which edge it crosses. It then rotates and places the arrow there, or hides the arrow otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Melretec.EKP
{
    public class HazardOffscreenController : MonoBehaviour
    {
        [SerializeField] private List<GameObject> targets;
        [SerializeField] private List<RectTransform> indicators;
        [SerializeField] private RectTransform canvasRectTransform;
        [SerializeField] private float visualOffset = 50;
        [SerializeField] private float targetPositionOffset = 50;

        private void Start()
        {
            
        }

        private void FixedUpdate() 
        {
            float w = canvasRectTransform.sizeDelta.x * 0.5f;
            float h = canvasRectTransform.sizeDelta.y * 0.5f;

            for (int i = 0; i < targets.Count; i++)
            {
                GameObject target = targets[i];
                RectTransform targetIndicator = indicators[i];

                Vector3 screenPos = Camera.main.WorldToViewportPoint(target.transform.position);

                // Viewport 0..1 becomes a centred offset: on a 1920×1080 canvas, viewport (1.1,
                // 0.5) gives (1152, 0).
                Vector2 screenPosOffset = new Vector2(screenPos.x * canvasRectTransform.sizeDelta.x - w, 
                    screenPos.y * canvasRectTransform.sizeDelta.y - h);

                if (target.activeSelf)
                {
                    bool isOffscreen = false;
                    
                    // Top and bottom are checked before left and right, so a target past a corner
                    // gets an up or down arrow. With h 540 and targetPositionOffset 50, any |y|
                    // above 490 counts.
                    if (Mathf.Abs(screenPosOffset.y) > h - targetPositionOffset)
                    {
                        isOffscreen = true;

                        if (screenPosOffset.y < 0)// y under
                        {
                            targetIndicator.transform.rotation = Quaternion.Euler(0, 0, 180);
                        }
                        else
                        {
                            targetIndicator.transform.rotation = Quaternion.Euler(0, 0, 0);
                        }
                    }
                    else if (Mathf.Abs(screenPosOffset.x) > w - targetPositionOffset)
                    {
                        isOffscreen = true;

                        if (screenPosOffset.x < 0)// x on left
                        {
                            targetIndicator.transform.rotation = Quaternion.Euler(0, 0, 90);
                        }
                        else // x on right
                        {
                            targetIndicator.transform.rotation = Quaternion.Euler(0, 0, -90);
                        }
                    }

                    if (isOffscreen)
                    {
                        var activeState = targetIndicator.gameObject.activeSelf;
                        targetIndicator.gameObject.SetActive(true);

                        // Clamping keeps the arrow visualOffset inside the edge: x 1152 with w 960
                        // and visualOffset 50 ends at 910.
                        screenPosOffset.y = Mathf.Clamp(screenPosOffset.y, -h + visualOffset, h - visualOffset);
                        screenPosOffset.x = Mathf.Clamp(screenPosOffset.x, -w + visualOffset, w - visualOffset);

                        // An arrow that was already showing glides toward its spot, closing 20% of
                        // the gap per 0.02 s step; one just shown snaps there.
                        if (activeState)
                            targetIndicator.anchoredPosition = Vector2.Lerp(targetIndicator.anchoredPosition, screenPosOffset, Time.deltaTime / 0.1f);
                        else
                            targetIndicator.anchoredPosition = screenPosOffset;
                    }
                    else
                    {
                        targetIndicator.gameObject.SetActive(false);
                    }

                }
                else
                {
                    targetIndicator.gameObject.SetActive(false);
                }
            }
        }
    }
}
