// The start: boots the first scene, runs frames at 60 a second and reads typed lines as the
// player's devices, printing one status line after each.
using System;
using System.Collections.Generic;
using System.Linq;
using Melretec.EKP;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Static host: Main drives the loop, Command turns each typed line into input plus frames, and
    /// Status with its helpers renders the game to one line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 1 only when the named game scene cannot be found or loaded, leaving Engine.Quit
        /// uncalled; every other path ends through Engine.Quit with 0.
        /// </summary>
        public static int Main(string[] args)
        {
            // Any argument at all sets this, so the main menu built by Boot starts from fresh save
            // data before the named scene is loaded over it.
            Scenes.ClearSave = args.Length > 0;
            Scenes.Boot();
            // One frame runs on the booted main menu before any game scene is loaded or the first
            // status line is printed.
            Engine.Step();
            if (args.Length > 0)
            {
                var gameScene = Resources.Load<GameScene>(args[0]);
                // The object's bool conversion is false for a missing resource, and a false result
                // from LoadGameScene takes the same exit.
                if (!gameScene || !Melretec.EKP.SceneManager.Instance.LoadGameScene(gameScene))
                {
                    Console.Error.WriteLine($"No game scene named {args[0]}.");
                    return 1;
                }
                // Three seconds of frames pass before the first status line, so it reports the
                // scene after loading has had time to proceed.
                Engine.RunFor(3f);
            }
            Console.WriteLine(Status());

            string line;
            // The loop stops on engine quit, end of input (ReadLine returns null) or a false
            // Command; each case falls through to Engine.Quit.
            while (!Engine.HasQuit && (line = Console.ReadLine()) is not null)
            {
                if (!Command(line.Trim())) break;
                Console.WriteLine(Status());
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one typed line; false ends the run.</summary>
        public static bool Command(string line)
        {
            // Removing empty entries makes "wait   5" equal to "wait 5"; a blank line yields no
            // words and just advances one frame.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { Engine.Step(); return true; }
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    // "wait" alone, or with a non-number such as "wait x", runs 1; "wait 30"
                    // passes 30.
                    Engine.Run(words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1);
                    return true;
                // The guard covers both words: with no target name or no event system, neither
                // case matches, and since "click" does not start with "<" the line ends at default
                // as unknown.
                case "click" or "point" when words.Length > 1 && EventSystem.current:
                    var target = GameObject.Find(words[1]);
                    // A missing target is reported but a frame is still stepped.
                    if (!target) Console.Error.WriteLine($"Nothing named {words[1]} on screen.");
                    else if (words[0] == "click") EventSystem.current.Click(target);
                    else EventSystem.current.Pointer(target);
                    Engine.Step();
                    return true;
                // A bare "release" skips this case and lands in default.
                case "release" when words.Length > 1:
                    Engine.Release(words[1]);
                    Engine.Step();
                    return true;
                // A first word starting with "<" is a control; exactly two numbers after it, as in
                // "<stick> 0.5 -1", set the value (0.5, -1), while any other shape, including one
                // number, presses it.
                case var control when control.StartsWith("<"):
                    if (words.Length == 3 && float.TryParse(words[1], out var x) && float.TryParse(words[2], out var y))
                        Engine.SetValue(control, new Vector2(x, y));
                    else Engine.Press(control);
                    Engine.Step();
                    return true;
                case "submit" when EventSystem.current:
                    EventSystem.current.Submit();
                    Engine.Step();
                    return true;
                default:
                    // Unknown lines step no frame and keep the run going.
                    Console.Error.WriteLine($"Unknown command: {line}");
                    return true;
            }
        }

        /// <summary>One line of what the game shows.</summary>
        public static string Status()
        {
            var parts = new List<string>
            {
                $"state={(GameManager.Instance ? GameManager.Instance.CurrentState : GameState.None)}",
                $"scene={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}",
                $"time={Time.timeScale:0.##}",
            };
            // Panels appear only while their animator sits in the show state, each as
            // name=[labels].
            parts.AddRange(UnityEngine.Object.FindObjectsOfType<UIBasePanel>().Where(Shown).Select(Panel));
            if (MechaController.Instance) parts.Add(Mecha(MechaController.Instance));
            var boss = UnityEngine.Object.FindObjectOfType<Boss3Controller>();
            if (boss) parts.Add(Boss(boss));
            parts.AddRange(UnityEngine.Object.FindObjectsOfType<CentryController>()
                .Select(c => $"{c.name}={c.StateMachine.CurrentState}:{c.Stats.CurrentHealth}"));
            var hud = UnityEngine.Object.FindObjectOfType<UIMechaHUD>();
            if (hud) parts.Add(Hud(hud));
            if (IanController.Instance)
            {
                var at = IanController.Instance.transform.position;
                parts.Add($"ian={OnFootState(IanController.Instance.StateMachine.CurrentState)} at=({at.x:0.0},{at.y:0.0})");
            }
            if (DialogueManager.Instance && DialogueManager.Instance.DialogueActive)
            {
                var node = DialogueManager.Instance.CurrentNode;
                parts.Add($"dialogue=\"{(node.Speaker ? node.Speaker.DisplayName + ": " : "")}{node.DisplayText}\"");
            }
            var follower = UnityEngine.Object.FindObjectOfType<FollowerController>();
            if (follower) parts.Add($"follower={OnFootState(follower.StateMachine.CurrentState)}");
            if (GameObject.Find("Hint")) parts.Add("hint");
            var elevator = GameObject.Find("ElevatorButtons");
            if (elevator) parts.Add($"elevator=[{string.Join(", ", elevator.GetComponentsInChildren<Button>().Select(b => b.name))}]");
            var selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (selected) parts.Add($"selected={selected.name}");
            // The as-cast gives null when the active camera is not a CinemachineVirtualCamera, so
            // the camera part is then omitted.
            var live = CameraManager.Instance ? CameraManager.Instance.Brain.ActiveVirtualCamera as Cinemachine.CinemachineVirtualCamera : null;
            if (live) parts.Add($"camera={live.name}");
            return string.Join(" ", parts.Where(p => p is not null));
        }

        /// <summary>The mecha: state, position, velocity, health, shield and weapon slot ("firing" while it fires).</summary>
        private static string Mecha(MechaController mecha)
        {
            var p = mecha.transform.position;
            var v = mecha.Physics ? mecha.Physics.CurrentVelocity : Vector2.zero;
            var shooter = mecha.Shooter;
            // The weapon part is empty unless both shooter and weapon exist; " firing" is appended
            // only while the weapon is active.
            var weapon = shooter && shooter.Weapon ? $" weapon={shooter.WeaponIndex}{(shooter.Weapon.IsActive ? " firing" : "")}" : "";
            // Invariant formatting keeps "." as the decimal separator, so positions read the same
            // in any culture.
            return FormattableString.Invariant(
                $"mecha={mecha.StateMachine?.CurrentState?.ToString() ?? "-"} pos=({p.x:0.00},{p.y:0.00}) vel=({v.x:0.00},{v.y:0.00}) hp={mecha.Stats.CurrentHealth} shield={mecha.Stats.CurrentShield}{weapon}");
        }

        /// <summary>The boss: state, phase and health.</summary>
        private static string Boss(Boss3Controller boss) =>
            $"boss={boss.StateMachine.CurrentState?.GetType().Name.Replace("Boss3", "").Replace("State", "") ?? "-"} phase={boss.Phase} hp={boss.Health}";

        /// <summary>The HUD: bar fills, and each counter's text while it is shown ("-" when hidden).</summary>
        private static string Hud(UIMechaHUD hud)
        {
            // Reads the HUD's fields by name through SceneKit.Get; a counter whose container
            // object is inactive prints "-".
            string Counter(string container, string text) =>
                ((GameObject)hud.Get(container)).activeSelf ? ((TMP_Text)hud.Get(text)).text : "-";
            float health = ((UIProgressBar)hud.Get("healthBar")).Progress, shield = ((UIProgressBar)hud.Get("shieldBar")).Progress;
            return FormattableString.Invariant($"hud=[hp={health:0.00} shield={shield:0.00} hmg={Counter("heavyMachineGun", "heavyMachineGunTMP")} laser={Counter("laser", "laserTMP")} missiles={Counter("missiles", "missilesTMP")}]");
        }

        /// <summary>Ian's or the follower's state without its class name's prefix and suffix.</summary>
        private static string OnFootState(object state) =>
            state?.GetType().Name.Replace("Ian", "").Replace("Follower", "").Replace("State", "");

        private static bool Shown(UIBasePanel panel)
        {
            // Compares the current state of animator layer 0 with the panel's show-state hash; a
            // panel without an animator counts as not shown.
            var animator = (Animator)panel.Get("animator");
            var show = (Melretec.AnimatorState)panel.Get("showState");
            return animator && animator.GetCurrentAnimatorStateInfo(0).shortNameHash == show.NameHash;
        }

        /// <summary>A shown panel with its labels; "(off)" marks a button that cannot be pressed.</summary>
        private static string Panel(UIBasePanel panel)
        {
            // Empty labels are dropped, and each remaining one is marked "(off)" when it or an
            // ancestor holds a non-interactable Button.
            var labels = panel.GetComponentsInChildren<TMP_Text>().Where(t => t.text != "").Select(t =>
            {
                var button = t.GetComponentInParent<Button>();
                return button && !button.interactable ? t.text + " (off)" : t.text;
            });
            return $"{panel.name}=[{string.Join(", ", labels)}]";
        }
    }
}
