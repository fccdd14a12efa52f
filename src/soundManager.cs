/*
 * Collects requested sound names into one list and skips any name already queued. SoundTask hands
 * out that same list, and SoundClear empties it so a name can be queued again.
 */
using System;
using System.Collections.Generic;
using DxLibDLL;
using Microsoft.Xna.Framework;

namespace king
{
    class SoundManager
    {
        public void SoundPlay(String name)
        {
            

            foreach (String v in soundTask)
            {
                if (v == name)
                {
                    return;
                }
            }
            soundTask.Add(name);
 
        }

        public List<String> SoundTask()
        {
            return soundTask;

        }
        public void SoundClear()
        {
            soundTask.Clear();

        }

        List<String> soundTask = new List<String>();

    }
}
