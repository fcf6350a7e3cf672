using Microsoft.Xna.Framework;

namespace Shooter
{
    /// <summary>
    /// A goal of the game: metal to bring to the mothership, and a mothership part to pull into
    /// it where it has one. The part is spawned when the objective is handed out.
    /// </summary>
    public class Objective
    {
        string mText;
        int mTargetMetal;
        Vector2? mPartPosition;
        MothershipPart mTargetPart;

        public Objective(string text, int targetMetal, Vector2? partPosition)
        {
            mText = text;
            mTargetMetal = targetMetal;
            mPartPosition = partPosition;
        }

        public string Text
        {
            get { return mText; }
        }

        public int TargetMetal
        {
            get { return mTargetMetal; }
        }

        public MothershipPart TargetPart
        {
            get { return mTargetPart; }
        }

        /// <summary>
        /// Puts the objective's part, if it has one, in the world (positions in physics units).
        /// </summary>
        public void Start()
        {
            if (mPartPosition.HasValue)
            {
                mTargetPart = new MothershipPart(mPartPosition.Value, Universe.World);
                Universe.GetInstance().Spawn(mTargetPart);
            }
        }

        /// <summary>
        /// A part destroys itself on reaching the mothership, so a dead part has been delivered.
        /// </summary>
        public bool IsCompleted(Player player)
        {
            return player.Metal >= mTargetMetal && (mTargetPart == null || !mTargetPart.Alive);
        }
    }
}
