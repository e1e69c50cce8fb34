/*
 * Runs a boss level where the boss's health is the share of the song still to play, so the level
 * is won once the music reaches its end. Initialize takes the music channel, records its base
 * frequency, attaches a pitch-shift DSP and reads the song length in milliseconds; these fields
 * must be set before FrameStarted or SetSpeed use them. Every half second the speed drops by 0.1.
 * A note striking the player slows it by 0.25, and a projectile striking a note speeds it up by
 * 0.1, all through SetSpeed.
 */
using Mogre;
using MogreNewt;
using IxmeRen;
using IxmeRen.Characters;

namespace Valvozo.Levels.Music
{
    public class LevelMusic : LevelBase
    {
        private float currentSpeed = 1.0f;
        private float baseFreq = 0; //This will store the channel's unaltered freq
        private FMOD.DSP dsp = null; //Time stretch DSP
        private uint length = 0; //Length of the music
        private uint position = 0; //The current position in the song
        /// <summary>
        /// Counts down to the next automatic slowdown; each note hit resets it to a full
        /// SlowDownTime.
        /// </summary>
        float slowDownTimer = SlowDownTime;
        const float SlowDownTime = 0.5f;

        BossMusic boss;

        FMOD.Channel channel;
        FMOD.ChannelGroup channelGroup;

        EngineSound sound
        {
            get { return GameState.Sound; }
        }

        public float CurrentSpeed
        {
            get { return currentSpeed; }
            set { currentSpeed = value; }
        }

        public LevelMusic(GameStateValvozo gameState)
            : base(gameState, "musicboss.mp3")
        {
            SetBossName("FastTrac");

            cameraStyle = GameStateValvozo.CameraStyles.Circular;
            CenterOfCircle = new Vector3(0, 0, 0);
            RadiusOfCircle = 400;
            minRadius = 200;
            maxRadius = 500;
            cameraLookAtY = -10;
        }

        public override void Initialize()
        {
            AddTerrain("Floor", "box.mesh", "discofloor",
                new Vector3(0, 0, 0),
                Quaternion.IDENTITY,
                new Vector3(1000, 0.1f, 1000));

            boss = new BossMusic(GameState, CenterOfCircle + new Vector3(0, 20, 0));
            AddBoss(boss);
            boss.Killed += new CharacterBase.KilledHandler(boss_Killed);

            channel = sound.GetMusicChannel("musicboss.mp3");
            channelGroup = null;
            channel.getChannelGroup(ref channelGroup);

            //Get base freq
            channel.getFrequency(ref baseFreq);

            //Setup time stretch dsp
            sound.System.createDSPByType(FMOD.DSP_TYPE.PITCHSHIFT, ref dsp);
            channel.addDSP(dsp);

            //Set length
            FMOD.Sound song = null;
            channel.getCurrentSound(ref song);
            song.getLength(ref length, FMOD.TIMEUNIT.MS);

            //Set debug data
            debugData.SetInfo("Speed", currentSpeed);
            debugData.SetInfo("Length", length);
        }

        public override void Clear()
        {
        }

        void SetSpeed(float val)
        {
            currentSpeed = val;
            // Speed is held between 1 and 2, e.g. 2.15 becomes 2 and 0.9 becomes 1.
            if (currentSpeed < 1)
                currentSpeed = 1;
            else if(currentSpeed > 2)
                currentSpeed = 2;

            debugData.SetInfo("Speed", currentSpeed);

            if (channel != null)
            {
                // Raising the frequency plays the song faster but also higher; the pitch shift by
                // the inverse ratio brings the pitch back, e.g. speed 1.5 gives frequency
                // baseFreq*1.5 and pitch 0.667.
                channel.setFrequency(baseFreq * currentSpeed);
                dsp.setParameter(0, 1 / currentSpeed);
            }

            // Uses the unclamped val, so a request of 0.9 gives DropTime 0.625 while the speed
            // stays at 1.
            boss.DropTime = 0.6f - (val-1f)*0.25f;
        }

        public override void FrameStarted(float elapsedTime)
        {
            // Health is set to 0 on winning, so this stops all later per-frame work once the level
            // is won.
            if (health == 0) 
                return;

            // Uses the position read on the previous frame; e.g. 30000 of 120000 ms played gives
            // 0.75, and with four entries in bossLifeList health becomes 3.
            float songPercentage =
                1 - (float)position / (float)length;

            health = songPercentage * bossLifeList.Count;

            if ((int)health <= 0)
            {
                health = 0;
                boss.Explode(new ColourValue(1, 1, 0));
                GameState.WinLevel();
            }

            debugData.Update(elapsedTime);

            boss.FrameStarted(elapsedTime);

            // Read after the health check, so the new position only takes effect next frame.
            channel.getPosition(ref position, FMOD.TIMEUNIT.MS);
            debugData.SetInfo("Position", position);

            slowDownTimer -= elapsedTime;
            if (slowDownTimer <= 0)
            {
                slowDownTimer = SlowDownTime;
                SetSpeed(currentSpeed - 0.1f);
            }
        }

        public void NoteHitPlayer(Note note)
        {
            boss.HideNote(note);
            SetSpeed(currentSpeed - 0.25f);
            Player.Health -= 1;
            slowDownTimer = SlowDownTime;
        }

        public void ProjectileHitNote(Note note)
        {
            boss.HideNote(note);

            SetSpeed(currentSpeed + 0.1f);

            slowDownTimer = SlowDownTime;
        }

        void boss_Killed()
        {
            boss.Entity.SetMaterialName("deadmaterial");
        }
    }
}
