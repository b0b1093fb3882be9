using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// Picks animator states at random.
    /// </summary>
    public static class AnimatorResolver
    {
        /// <summary>
        /// Picks one option with a probability of its chance over the sum of all chances. An empty
        /// list gives AnimatorState.None.
        /// </summary>
        public static AnimatorState SelectRandomAnimation(AnimationChance[] options)
        {
            if (options == null || options.Length == 0) return AnimatorState.None;

            float total = 0f;
            foreach (var option in options) total += option.Chance;

            float pick = Random.Range(0f, total);
            foreach (var option in options)
            {
                if (pick < option.Chance) return option.Animation;
                pick -= option.Chance;
            }
            return options[^1].Animation;
        }
    }
}
