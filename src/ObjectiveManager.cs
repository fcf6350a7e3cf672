/*
 * Keeps a fixed list of four objectives and hands them out in list order. Handing one out starts
 * it, which spawns its part if it has one, and starts the HUD's objective timer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Shooter
{
    /// <summary>
    /// Hands out the game's objectives in order and announces each on the HUD. After the last one
    /// it gives null, which is read as the victory.
    /// </summary>
    public class ObjectiveManager
    {
        static ObjectiveManager mInstance = new ObjectiveManager();
        public static ObjectiveManager Instance
        {
            get { return mInstance; }
        }

        List<Objective> mObjectives = new List<Objective>();

        public ObjectiveManager()
        {
            mObjectives.Add(new Objective("Bring 100 metal to the mothership", 100, null));
            mObjectives.Add(new Objective("Pull the mothership part home", 0, new Vector2(20, -4)));
            mObjectives.Add(new Objective("Bring 200 metal to the mothership", 200, null));
            mObjectives.Add(new Objective("Pull the second part home", 0, new Vector2(-16, 12)));
        }

        public Objective GetFirstObjective()
        {
            return HandOut(0);
        }

        public Objective GetNextObjective(Objective current)
        {
            // An objective that is not in the list gives IndexOf -1, so the first objective is
            // handed out again. After the fourth objective, 3 + 1 = 4 reaches Count and null comes
            // back.
            return HandOut(mObjectives.IndexOf(current) + 1);
        }

        Objective HandOut(int index)
        {
            if (index >= mObjectives.Count)
            {
                return null;
            }
            Objective objective = mObjectives[index];
            objective.Start();
            // Needs Game1.Instance and its HUD to be built already.
            Game1.Instance.HUD.StartObjectiveTimer(objective.Text);
            return objective;
        }
    }
}
