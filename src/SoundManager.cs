using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Shooter
{
    /// <summary>
    /// Holds the game's sound effects by name. They are read from the WAV files in the content
    /// folder, as the content builder cannot build audio here.
    /// </summary>
    public class SoundManager
    {
        static readonly string[] SOUND_NAMES = { "WeaponFire", "MissileFired", "Explosion", "MetalPickup" };

        static SoundManager mInstance = new SoundManager();
        public static SoundManager Instance
        {
            get { return mInstance; }
        }

        Dictionary<string, SoundEffect> mSounds = new Dictionary<string, SoundEffect>();

        public void LoadContent(ContentManager content)
        {
            foreach (string name in SOUND_NAMES)
            {
                mSounds[name] = SoundEffect.FromFile(Path.Combine(AppContext.BaseDirectory, content.RootDirectory, name + ".wav"));
            }
        }

        public SoundEffect GetSoundByName(string name)
        {
            return mSounds[name];
        }
    }
}
