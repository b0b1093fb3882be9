/*
 * Looks up three FMOD VCAs by path and wraps setting and reading their volume.
 */
using FMOD.Studio;
using FMODUnity;

namespace Melretec.EKP
{
    public static class AudioVcaHandler
    {
        /// <summary>
        /// These lookups run once, in the static initializer, the first time any member of this
        /// class is used.
        /// </summary>
        public static readonly VCA GENERAL = RuntimeManager.GetVCA("vca:/General");
        public static readonly VCA MUSIC = RuntimeManager.GetVCA("vca:/Music");
        public static readonly VCA SFX = RuntimeManager.GetVCA("vca:/SFX");

        public static void SetVolume(VCA vca, float volume) => vca.setVolume(volume);
        /// <summary>
        /// getVolume returns the value through an out parameter, and its result code is discarded
        /// here.
        /// </summary>
        public static float GetVolume(VCA vca) { vca.getVolume(out var volume); return volume; }
    }
}
