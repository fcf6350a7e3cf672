/*
 * Walks the player through every objective until none is left, checking each kind as it comes. An
 * objective with no target part is paid at the mothership only once the player holds the target
 * metal, and the surplus is kept. A part objective advances when its part is moved beside the
 * mothership, which destroys the part and grows the mothership by 0.25. Afterwards the player is
 * put back at the spawn point's offset from the mothership.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace Shooter.Tests
{
    [Collection("Game")]
    public class ObjectiveTests
    {
        readonly GameFixture mGame;

        public ObjectiveTests(GameFixture game)
        {
            mGame = game;
        }

        [Fact]
        public void MetalIsPaidAtTheMothershipPartsAreDeliveredAndTheLastEndsTheGame()
        {
            mGame.Run(() =>
            {
                mGame.Quiet();
                Player player = mGame.Player;
                Mothership mothership = mGame.Universe.Mothership;
                // The loop ends only when CurrentObjective is null; each pass asserts that the
                // objective changed, so a stuck objective fails instead of looping forever.
                while (player.CurrentObjective != null)
                {
                    Objective objective = player.CurrentObjective;
                    if (objective.TargetPart == null)
                    {
                        // Short of the target nothing is paid.
                        player.Metal = objective.TargetMetal - 1;
                        player.Body.Position = mothership.Body.Position;
                        mGame.Frames(1);
                        Assert.Same(objective, player.CurrentObjective);

                        player.Metal = objective.TargetMetal + 7;
                        mGame.Frames(1);
                        Assert.Equal(7, player.Metal);
                    }
                    else
                    {
                        // The player stays away: the part's arrival alone advances the objective.
                        player.Body.Position = mothership.Body.Position + new Vector2(0, 10);
                        mGame.Frames(1);
                        float scale = mothership.Scale;
                        objective.TargetPart.Body.Position = mothership.Body.Position + new Vector2(4, 0);
                        mGame.Frames(1);
                        Assert.False(objective.TargetPart.Alive);
                        Assert.Equal(scale + 0.25f, mothership.Scale);
                    }
                    Assert.NotSame(objective, player.CurrentObjective);
                }
                player.Body.Position = mothership.Body.Position + new Vector2(-0.5f, 4);
            });
        }
    }
}
