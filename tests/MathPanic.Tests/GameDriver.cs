using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MathPanic.Sprites;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MathPanic.Tests
{
    /// <summary>
    /// Runs the real Game1 under the display that .ci/run starts, frame by frame, with input given
    /// through MonoGame's own keyboard state; private state is read by reflection.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly MethodInfo update = typeof(Game1).GetMethod("Update", Private);
        static readonly MethodInfo draw = typeof(Game1).GetMethod("Draw", Private);

        public readonly Game1 Game;
        TimeSpan total = TimeSpan.Zero;

        public GameDriver()
        {
            // The folder the start command finds beside the game.
            Directory.CreateDirectory("Content/SavedFiles");
            Game = new Game1();
            Game.RunOneFrame();
        }

        /// <summary>
        /// Keys held down, as SDL's key events leave them for Keyboard.GetState.
        /// </summary>
        public static List<Keys> Keys
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public void Frames(int count, int milliseconds = 16)
        {
            for (int i = 0; i < count; i++)
            {
                GameTime gameTime = new GameTime(total, TimeSpan.FromMilliseconds(milliseconds));
                total += gameTime.ElapsedGameTime;
                update.Invoke(Game, new object[] { gameTime });
                draw.Invoke(Game, new object[] { gameTime });
            }
        }

        /// <summary>
        /// Presses and releases a key, one frame each.
        /// </summary>
        public void Press(Keys key)
        {
            Keys.Add(key);
            Frames(1);
            Keys.Remove(key);
            Frames(1);
        }

        public string State
        {
            get { return Get(Game, "currentGameState").ToString(); }
        }

        public SpriteManager Sprites
        {
            get { return (SpriteManager)Get(Game, "spriteManager"); }
        }

        internal List<Sprite> SpriteList
        {
            get { return (List<Sprite>)Get(Sprites, "spriteList"); }
        }

        internal UserControlledSprite Player
        {
            get { return (UserControlledSprite)Get(Sprites, "player"); }
        }

        public bool ExitRequested
        {
            get { return (bool)typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", Private).GetValue(Game); }
        }

        /// <summary>
        /// Names of the cues the game's audio engine is playing.
        /// </summary>
        public List<string> PlayingCues
        {
            get
            {
                List<string> names = new List<string>();
                object engine = Get(Game, "audioEngine");
                foreach (Microsoft.Xna.Framework.Audio.Cue cue in (System.Collections.IEnumerable)Get(engine, "ActiveCues"))
                    names.Add(cue.Name);
                return names;
            }
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, Private).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Private).SetValue(target, value);
        }

        public void Dispose()
        {
            Keys.Clear();
            Microsoft.Xna.Framework.GamerServices.Guide.IsVisible = false;
            Game.Dispose();
            // MonoGame shuts OpenAL down with its game; let the next game of this run start it again.
            FieldInfo soundState = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
        }
    }
}
