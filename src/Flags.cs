using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// The asset that names the game's int flags, shown by the inspector next to flag numbers.
    /// </summary>
    public sealed class Flags : ScriptableObject
    {
        private static Flags _current;

        public static Flags Current
        {
            get
            {
                if (_current) return _current;
                _current = Resources.Load<Flags>("Flags");
                return _current;
            }
        }
    }
}
