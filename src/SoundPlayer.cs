/*
 * Loads the sound effects listed in sounddata.csv and plays the requests queued on its
 * SoundManager. Non-looping entries are loaded into memory handles once per distinct file name.
 * Looping entries are treated as music and played by file name with PlayMusic. SoundPlay drains
 * the manager's task list on each call and then clears it, so each request plays once.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using DxLibDLL;

namespace king
{
    class SoundPlayer
    {
        private SoundManager m_soundManager = new SoundManager();
        private Dictionary<string, Dictionary<string, string>> soundData;
        private Dictionary<string, int> soundHandle = new Dictionary<string, int>();

        public SoundPlayer()
        {
            CSVParser csvParser = new CSVParser();
            soundData = csvParser.parser("./Data/sounddata.csv");

            SoundLoad();
        }

        //ロード
        private void SoundLoad()
        {
            // Maps file name to handle, so several sound keys that share one file reuse a single
            // handle; loaded marks a reuse and is reset before the next entry.
            Dictionary<string, int> loadSound = new Dictionary<string, int>();
            bool loaded = false;
            foreach (KeyValuePair<string, Dictionary<string, string>> sound in soundData)
            {
                if (bool.Parse(sound.Value["ループ"]))
                {
                    continue;
                }

                foreach (KeyValuePair<string, int> loadname in loadSound)
                {
                    if (loadname.Key == sound.Value["ファイル名"])
                    {
                        soundHandle.Add(sound.Key, loadname.Value);
                        loaded = true;
                        break;
                    }
                }


                if (loaded)
                {
                    loaded = false;
                    continue;
                }
                int temphandle = DX.LoadSoundMem(sound.Value["ファイル名"]);
                soundHandle.Add(sound.Key, temphandle);
                loadSound.Add(sound.Value["ファイル名"], temphandle);
            }
        }

        //再生
        public void SoundPlay()
        {
            foreach (string task in m_soundManager.SoundTask())
            {
                if (!bool.Parse(soundData[task]["ループ"]))
                {
                    // The volume column is a percentage scaled to 0 to 255 with integer division,
                    // for example 50 gives 255 * 50 / 100 = 127.
                    DX.ChangeVolumeSoundMem(255 * int.Parse(soundData[task]["ボリューム"]) / 100, soundHandle[task]);
                    DX.PlaySoundMem(soundHandle[task], DX.DX_PLAYTYPE_BACK);
                    continue;
                }
                DX.PlayMusic(soundData[task]["ファイル名"],DX.DX_PLAYTYPE_LOOP);
            }
            m_soundManager.SoundClear();
        }

        //SoundManager取得用
        public SoundManager SoundManager()
        {
            return m_soundManager;
        }

    }
}
