using System.Collections.Generic;
using Mogre;
using IxmeRen;

namespace Valvozo.Levels.Music
{
    /// <summary>
    /// The music boss: it drops a note from above itself every DropTime seconds, each in a new
    /// direction; the notes then home in on the player. Its notes are a pool that is reused.
    /// </summary>
    public class BossMusic : Boss
    {
        private int maxNotes = 20;
        private Queue<Note> notes = new Queue<Note>();
        private List<Note> notesToHide = new List<Note>();
        private float dropTime = 0.6f;
        private float dropTimer = 0;

        public BossMusic(GameStateValvozo gameState, Vector3 position)
            : base(gameState, "Boss", "bossmusic.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.Big)
        {
            Position = position;
            IsGravityEnabled = false;
            for (int i = 0; i < maxNotes; i++)
                notes.Enqueue(new Note(gameState, this, i * 20));
        }

        /// <summary>Seconds between two notes.</summary>
        public float DropTime { set { dropTime = value; } }

        /// <summary>Takes the note back to its parking place (done at the next physics step).</summary>
        public void HideNote(Note note)
        {
            notesToHide.Add(note);
        }

        protected override void ForceCallback()
        {
            foreach (Note note in notesToHide)
                note.Reset();
            notesToHide.Clear();
        }

        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);
            if (Dead)
                return;
            dropTimer += elapsedTime;
            if (dropTimer > dropTime)
            {
                dropTimer = 0;
                Note note = notes.Dequeue();
                note.Drop(Position + new Vector3(0, Size.y, 0), new Quaternion(new Degree(EngineGameState.Rand.Next(360)), Vector3.UNIT_Y));
                notes.Enqueue(note);
            }
        }

        public override void Dispose()
        {
            foreach (Note note in notes)
                note.Dispose();
            notes.Clear();
            base.Dispose();
        }
    }
}
