/*
 * Keeps a canvas set up for the current game scene. On Awake and after every game scene load, it
 * sets the render mode, assigns CameraManager's camera and applies the sorting layer. In the
 * editor, OnValidate copies UISettings' reference resolution, pixels per unit and scale mode into
 * the CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasScaler))]
    public sealed class UICanvasHandler : MonoBehaviour
    {
        [SerializeField] private RenderMode renderModeTarget = RenderMode.ScreenSpaceCamera;
        [SerializeField] private SortingLayer sortingLayer;
        
        private Canvas _canvas;
        private CanvasScaler _canvasScaler;
        
        private void Awake()
        {
            _canvas = GetComponent<Canvas>();
            UpdateRenderMode();
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
        }

        private void OnValidate()
        {
            _canvasScaler = GetComponent<CanvasScaler>();
            _canvasScaler.referenceResolution = UISettings.ReferenceResolution;
            _canvasScaler.referencePixelsPerUnit = UISettings.ReferencePixelsPerUnit;
            _canvasScaler.uiScaleMode = UISettings.ScaleMode;
            // A value of 1 makes scaling follow the screen height only.
            _canvasScaler.matchWidthOrHeight = 1f;
        }

        private void OnGameSceneLoaded()
        {
            UpdateRenderMode();
        }

        private void UpdateRenderMode()
        {
            _canvas.renderMode = renderModeTarget;
            // The camera is looked up again on every call, so whatever CameraManager holds after a
            // load is the one used.
            _canvas.worldCamera = CameraManager.Instance.Camera;
            _canvas.sortingLayerID = (int)sortingLayer;
        }
    }
}
