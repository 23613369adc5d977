/*
 * Tests the rules the game rests on: level challenge presets, the saved high-score list, and how
 * sprites move, collide, leave the screen, chase or evade the ship and change speed and scale. The
 * high-score tests go through GameControl's real save and load, so they share one file on disk,
 * and each starts by overwriting it through SaveList. Sprites are built with null textures and
 * driven by a single Update call with Rectangle.Empty as the bounds. The chasing and evading
 * sprites read the ship from a SpriteManager that ManagerWithShipAt builds without running its
 * constructor.
 */
using System.IO;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;
using Xunit;

using MathPanic.Sprites;
using MathPanic.Utils;

namespace MathPanic.Tests
{
    /// <summary>
    /// The rules the game rests on: challenge presets, the high-score list and the sprites.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void ChallengePresetsFollowTheLevel()
        {
            // Level 1 sets a top speed of 3 with every power-up hidden; each later
            // SetChallengePresets call re-applies presets to the same object.
            ChallengeLevel level = new ChallengeLevel(1);
            Assert.Equal(3, level.GuyMaxSpeed);
            Assert.False(level.ShowSuperspeeds || level.ShowSlowdowns || level.ShowShrinkers);

            level.SetChallengePresets(3);
            Assert.Equal(4, level.GuyMaxSpeed);
            Assert.True(level.ShowSlowdowns);
            Assert.False(level.ShowShrinkers);

            level.SetChallengePresets(6);
            Assert.Equal(5, level.GuyMaxSpeed);
            Assert.Equal(35, level.SlowRatio);

            level.SetChallengePresets(12);
            Assert.Equal(6, level.GuyMaxSpeed);
            Assert.Equal(50, level.SpeedRatio);
            Assert.Equal(60, level.ShrinkRatio);
        }

        static HighScoreData SaveList(params int[] scores)
        {
            // Makes sure Content/SavedFiles exists before saving; CreateDirectory does nothing
            // when it is already there.
            Directory.CreateDirectory("Content/SavedFiles");
            // The list is sized to the scores given, five in every test here, matching the
            // five-slot arrays the asserts expect.
            HighScoreData data = new HighScoreData(scores.Length);
            for (int i = 0; i < scores.Length; i++)
            {
                data.PlayerName[i] = "P" + i;
                data.Score[i] = scores[i];
                data.Level[i] = 1;
            }
            GameControl.SaveHighScores(data, GameControl.HighScoresFilename);
            return data;
        }

        [Fact]
        public void ANewHighScoreGoesInOrderAndTheLastFallsOff()
        {
            SaveList(50, 40, 30, 20, 10);
            // 35 falls between 40 and 30, so it takes slot 2 and pushes 30 and 20 down while 10
            // drops off the end.
            GameControl.SaveHighScore("New", 35, 3);
            HighScoreData list = GameControl.LoadHighScores(GameControl.HighScoresFilename);
            Assert.Equal(new[] { 50, 40, 35, 30, 20 }, list.Score);
            Assert.Equal(new[] { "P0", "P1", "New", "P2", "P3" }, list.PlayerName);
            // Level 3 passed to SaveHighScore is read back as 4.
            Assert.Equal(4, list.Level[2]);

            // A tie does not displace the entry it equals.
            GameControl.SaveHighScore("Tie", 20, 1);
            // Each check reloads the file, so it sees what was written rather than the earlier
            // list object.
            Assert.Equal(new[] { 50, 40, 35, 30, 20 }, GameControl.LoadHighScores(GameControl.HighScoresFilename).Score);
            Assert.Equal("P3", GameControl.LoadHighScores(GameControl.HighScoresFilename).PlayerName[4]);
        }

        [Fact]
        public void ALowScoreIsNotSavedAndInitLeavesAnExistingListAlone()
        {
            SaveList(50, 40, 30, 20, 10);
            // 5 is below the lowest saved score of 10, so the list stays as it was.
            GameControl.SaveHighScore("Low", 5, 1);
            // Called after a list exists, InitHighScores must not replace it with a fresh one.
            GameControl.InitHighScores();
            HighScoreData list = GameControl.LoadHighScores(GameControl.HighScoresFilename);
            Assert.Equal(new[] { 50, 40, 30, 20, 10 }, list.Score);
            Assert.DoesNotContain("Low", list.PlayerName);
        }

        static AutomatedSprite Block(Vector2 position, Vector2 speed)
        {
            // A 100 by 100 frame with a collision offset of 10 on a 1 by 1 sheet and a null
            // texture.
            return new AutomatedSprite(null, position, new Point(100, 100), 10, Point.Zero, new Point(1, 1),
                speed, null, 0);
        }

        [Fact]
        public void SpritesMoveByTheirSpeedAndCollideInsideTheirOffset()
        {
            AutomatedSprite sprite = Block(new Vector2(10, 20), new Vector2(2, 3));
            // One update adds the speed once: (10,20) plus (2,3) gives (12,23), and the collision
            // box starts at 22,33 with size 100 minus twice 10, that is 80.
            sprite.Update(new GameTime(), Rectangle.Empty);
            Assert.Equal(new Vector2(12, 23), sprite.GetPosition);
            Assert.Equal(new Rectangle(22, 33, 80, 80), sprite.collisionRect);

            // A scale of 0.5 halves both the frame and the offset: offset 5, size 50 minus 10,
            // that is 40.
            AutomatedSprite icon = new AutomatedSprite(null, Vector2.Zero, new Point(100, 100), 10, Point.Zero,
                new Point(1, 1), Vector2.Zero, null, 0, 0.5f);
            Assert.Equal(new Rectangle(5, 5, 40, 40), icon.collisionRect);
        }

        [Fact]
        public void ASpriteIsOutOfBoundsOnlyWhenPastAnEdgeAndLeaving()
        {
            Rectangle screen = new Rectangle(0, 0, 800, 600);
            // At x -150 the right edge is at -50, past the left edge, but a sprite moving right is
            // coming in, so it is not out.
            Assert.False(Block(new Vector2(-150, 300), new Vector2(2, 0)).IsOutOfBounds(screen));
            Assert.True(Block(new Vector2(-150, 300), new Vector2(-2, 0)).IsOutOfBounds(screen));
            // At y -90 the bottom edge is at 10, still on screen, and it is moving down.
            Assert.False(Block(new Vector2(300, -90), new Vector2(0, 2)).IsOutOfBounds(screen));
            // At y 601 the top is past the bottom edge at 600 and moving away.
            Assert.True(Block(new Vector2(300, 601), new Vector2(0, 2)).IsOutOfBounds(screen));
            Assert.False(Block(new Vector2(300, 599), new Vector2(0, 2)).IsOutOfBounds(screen));
        }

        /// <summary>
        /// A sprite manager whose ship stands at the given place, for the sprites that ask for it.
        /// </summary>
        static SpriteManager ManagerWithShipAt(Vector2 position)
        {
            // Every field stays at its default; only the ship is set, which is all these sprites
            // read.
            SpriteManager manager = (SpriteManager)RuntimeHelpers.GetUninitializedObject(typeof(SpriteManager));
            GameDriver.Set(manager, "player", new UserControlledSprite(null, position, new Point(120, 140), 10,
                Point.Zero, new Point(4, 1), new Vector2(6, 6)));
            return manager;
        }

        [Fact]
        public void ChasersSteerTowardTheShipAndEvadersAwayWithinRange()
        {
            SpriteManager manager = ManagerWithShipAt(new Vector2(100, 100));

            ChasingSprite chaser = new ChasingSprite(null, new Vector2(200, 0), new Point(74, 75), 10, Point.Zero,
                new Point(5, 2), new Vector2(0, 3), "slowdown", manager, 20);
            chaser.Update(new GameTime(), Rectangle.Empty);
            // From (200,0) with speed (0,3), one update lands at (197,3): 3 down and 3 left toward
            // the ship at x 100.
            Assert.Equal(new Vector2(197, 3), chaser.GetPosition);

            EvadingSprite near = new EvadingSprite(null, new Vector2(150, 50), new Point(105, 109), 10, Point.Zero,
                new Point(4, 1), new Vector2(0, 4), "superspeed", manager, 0.75f, 150, 0);
            near.Update(new GameTime(), Rectangle.Empty);
            // It moves 3 right, away from the ship on its left, on top of its own 4 down.
            Assert.Equal(new Vector2(153, 54), near.GetPosition);

            EvadingSprite far = new EvadingSprite(null, new Vector2(400, 50), new Point(105, 109), 10, Point.Zero,
                new Point(4, 1), new Vector2(0, 4), "superspeed", manager, 0.75f, 150, 0);
            far.Update(new GameTime(), Rectangle.Empty);
            // 300 along x from the ship, it keeps only its own speed: 4 down, no sideways move.
            Assert.Equal(new Vector2(400, 54), far.GetPosition);
        }

        [Fact]
        public void TheShipsSpeedAndScaleChangeAndReset()
        {
            UserControlledSprite ship = new UserControlledSprite(null, new Vector2(100, 100), new Point(120, 140), 10,
                Point.Zero, new Point(4, 1), new Vector2(6, 6));

            ship.ModifySpeed(0.5f);
            Assert.True(ship.IsSlowerSpeed());
            // Had the factors multiplied, 0.5 then 2 would give normal speed; the asserts show the
            // second call leaves the ship faster.
            ship.ModifySpeed(2f);
            Assert.True(ship.IsFasterSpeed());
            Assert.False(ship.IsSlowerSpeed());
            ship.ResetSpeed();
            Assert.False(ship.IsFasterSpeed() || ship.IsSlowerSpeed());

            ship.ModifyScale(0.5f);
            Assert.False(ship.IsNormalScale());
            // At scale 0.5 the offset becomes 5, so 100 plus 5 gives 105, the width is 60 minus
            // 10, that is 50, and the height is 70 minus 10, that is 60.
            Assert.Equal(new Rectangle(105, 105, 50, 60), ship.collisionRect);
            ship.ResetScale();
            Assert.True(ship.IsNormalScale());
        }
    }
}
