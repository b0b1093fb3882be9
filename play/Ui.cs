// The host's scene files, UI part: canvases, animated panels and buttons, the camera rig, UI sound,
// scene music, and the pause and game-over menus of a level.
using Cinemachine;
using Melretec;
using Melretec.EKP;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
    public static class Ui
    {
        /// <summary>The main camera with its brain and CameraManager, and a virtual camera at its place if named.</summary>
        public static void Camera(string virtualCameraName = null)
        {
            var camera = New<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographicSize = 6f;
            camera.transform.position = new Vector3(0f, 1f, -10f);
            camera.Add<CinemachineBrain>();
            camera.Add<CameraManager>().Set("mainCamera", camera);
            if (virtualCameraName is not null) VirtualCamera(virtualCameraName, null);
        }

        /// <summary>A virtual camera registered with CameraManager through its handler.</summary>
        public static CinemachineVirtualCamera VirtualCamera(string name, Transform follow)
        {
            var virtualCamera = New<CinemachineVirtualCamera>(name);
            virtualCamera.transform.position = new Vector3(0f, 1f, -10f);
            virtualCamera.Follow = follow;
            virtualCamera.Add<VirtualCameraHandler>().Set("virtualCamera", virtualCamera);
            return virtualCamera;
        }

        /// <summary>A screen canvas with its handler, the event system, selector, UI sounds and the scene's music.</summary>
        public static Canvas Canvas(string music)
        {
            New<EventSystem>("EventSystem");
            New<UIAudio>("UIAudio");
            New<SceneAudioManager>("SceneAudioManager").Set(("playMode", 1),
                ("sceneMusic", FMODUnity.EventReference.Find("event:/Music/" + music)));
            var canvas = New<Canvas>("Canvas");
            canvas.Add<CanvasScaler>();
            canvas.Add<UICanvasHandler>();
            var selector = Element<Image>("Selector", canvas.transform);
            selector.gameObject.AddComponent<UISelectorAnimated>().Set(("allowBlink", true), ("blinkRate", 4f),
                ("disabledColor", Color.gray));
            return canvas;
        }

        /// <summary>The menu's scrolling background.</summary>
        public static void Background(Transform parent)
        {
            var image = Element<RawImage>("Background", parent);
            image.Add<UIBackgroundScroller>().Set(("speed", 0.05f), ("direction", new Vector2(1f, 0.5f)), ("image", image));
        }

        /// <summary>A UI object with a RectTransform.</summary>
        public static T Element<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A panel with show and hide states, its border and fill styled, shown or not by its animator's default state.</summary>
        public static T Panel<T>(string name, Transform parent, bool shown) where T : UIBasePanel
        {
            var panel = Element<T>(name, parent);
            var animator = panel.Add<Animator>();
            animator.Play(shown ? "Show" : "Invisible");
            panel.Add<UIPanelStyler>().Set(("border", Element<Image>("Border", panel.transform)), ("fill", Element<Image>("Fill", panel.transform)));
            var sounds = panel.Add<AudioUIPanel>().Set(("OnUIPanelShowAudioEvent", FMODUnity.EventReference.Find("event:/UI/PanelShow")),
                ("OnUIPanelHideAudioEvent", FMODUnity.EventReference.Find("event:/UI/PanelHide")));
            panel.OnShowStarted += sounds.PlayAudioOnPanelShow;
            panel.OnHideStarted += sounds.PlayAudioOnPanelHide;
            return panel.Set(("animator", animator), ("showState", new AnimatorState("Show", 0.25f)),
                ("hideState", new AnimatorState("Hide", 0.25f)));
        }

        /// <summary>The panel's labelled buttons, each in its fields "xButton" and "xTextReference", under an interactable group.</summary>
        public static void Buttons(UIBasePanel panel, params (string field, string key)[] buttons)
        {
            var group = Element<UIInteractableGroup>("Buttons", panel.transform);
            for (int i = 0; i < buttons.Length; i++)
            {
                var (field, key) = buttons[i];
                var button = ButtonText(char.ToUpper(field[0]) + field.Substring(1) + "Button", group.transform);
                button.transform.localPosition = new Vector3(0f, -80f * i);
                panel.Set(field + "Button", button).Set(field + "TextReference", new LocalizedString("Menu", key));
            }
        }

        /// <summary>A button with its label, selection handler and styler.</summary>
        public static UIButtonText ButtonText(string name, Transform parent)
        {
            var button = Element<Button>(name, parent);
            var label = New<TextMeshProUGUI>("Label", button.transform);
            button.Add<UISelectableHandler>();
            var styler = button.Add<UISelectableStyler>().Set(("border", Element<Image>("Border", button.transform)),
                ("fill", Element<Image>("Fill", button.transform)), ("text", label));
            return button.Add<UIButtonText>().Set(("button", button), ("text", label), ("styler", styler));
        }

        /// <summary>A level's pause menu on its canvas, and where the mecha plays the game-over menu, with their managers and the die camera.</summary>
        public static void LevelMenus(Transform canvas, bool withGameOver = true)
        {
            New<PauseManager>("PauseManager");
            New<InputPause>("InputPause").Set("enabledInStates", GameState.Gameplay | GameState.Pause);
            var pause = Panel<UIPauseMenu>("PauseMenu", canvas, shown: false);
            Buttons(pause, ("resume", "resume"), ("settings", "restart"), ("mainMenu", "main_menu"), ("quit", "quit"));
            if (!withGameOver) return;

            var dieCamera = New<CinemachineVirtualCamera>("DieCamera");
            New<GameOverManager>("GameOverManager").Set(("dieCamera", dieCamera), ("mechaTargetLayer", new Melretec.SortingLayer(1)),
                ("mechaTargetLayerOrder", 10));
            var gameOver = Panel<UIGameOver>("GameOver", canvas, shown: false);
            gameOver.Set(("retryButton", Label(Element<Button>("RetryButton", gameOver.transform), "Retry")),
                ("mainMenuButton", Label(Element<Button>("GameOverMainMenuButton", gameOver.transform), "Main menu")));
        }

        private static Button Label(Button button, string text)
        {
            New<TextMeshProUGUI>("Label", button.transform).text = text;
            return button;
        }
    }
}
