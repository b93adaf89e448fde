/*
 * Declares the audio service contract: play a named effect with volume, pitch and looping, read
 * whether audio is muted, and toggle it.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Services.AudioService
{
    public interface IAudio : IProvider, IService
    {
        void PlayEffect(string effect, float volume = 1.0f, float pitch = 1.0f, bool isLoop = false);
        bool IsMuted();
        void ToggleAudio();
    }
}
