using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MathPanic.Utils;


namespace MathPanic.Sprites
{
    /// <summary>
    /// The player's ship, steered with the arrow keys or the controlling pad and kept inside the
    /// screen. Power-ups change its speed and scale until they are reset.
    /// </summary>
    class UserControlledSprite : Sprite
    {
        #region Declarations
        /// <summary>
        /// Speed and scale the ship was made with, which the resets return to.
        /// </summary>
        Vector2 normalSpeed;
        float normalScale;
        #endregion

        /// <summary>
        /// The arrow keys and the left thumbstick give the way to go, times the speed.
        /// </summary>
        public override Vector2 direction
        {
            get
            {
                Vector2 inputDirection = Vector2.Zero;

                KeyboardState keyboardState = Keyboard.GetState();
                if (keyboardState.IsKeyDown(Keys.Left))
                    inputDirection.X -= 1;
                if (keyboardState.IsKeyDown(Keys.Right))
                    inputDirection.X += 1;
                if (keyboardState.IsKeyDown(Keys.Up))
                    inputDirection.Y -= 1;
                if (keyboardState.IsKeyDown(Keys.Down))
                    inputDirection.Y += 1;

                // The thumbstick's Y axis points up, the screen's down.
                GamePadState gamePadState = GamePad.GetState(GameControl.ControllingPlayer);
                inputDirection.X += gamePadState.ThumbSticks.Left.X;
                inputDirection.Y -= gamePadState.ThumbSticks.Left.Y;

                return inputDirection * speed;
            }
        }

        #region Constructors

        public UserControlledSprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed)
            : base(
            textureImage, position, frameSize, collisionOffset,
            currentFrame, sheetSize, speed, null, 0)
        {
            normalSpeed = speed;
            normalScale = scale;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves by the input and keeps the whole ship inside the bounds.
        /// </summary>
        /// <param name="gameTime">Snapshot of all gaming elements</param>
        /// <param name="clientBounds">Area the ship must stay in</param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {
            position += direction;

            if (position.X < clientBounds.Left)
                position.X = clientBounds.Left;
            if (position.Y < clientBounds.Top)
                position.Y = clientBounds.Top;
            if (position.X > clientBounds.Right - frameSize.X * scale)
                position.X = clientBounds.Right - frameSize.X * scale;
            if (position.Y > clientBounds.Bottom - frameSize.Y * scale)
                position.Y = clientBounds.Bottom - frameSize.Y * scale;

            base.Update(gameTime, clientBounds);
        }

        /// <summary>
        /// Sets the scale to the normal scale times the modifier, e.g. 0.5 for half size.
        /// </summary>
        public void ModifyScale(float modifier)
        {
            scale = normalScale * modifier;
        }

        /// <summary>
        /// Sets the speed to the normal speed times the modifier, e.g. 2 for double speed.
        /// </summary>
        public void ModifySpeed(float modifier)
        {
            speed = normalSpeed * modifier;
        }

        public void ResetScale()
        {
            scale = normalScale;
        }

        public void ResetSpeed()
        {
            speed = normalSpeed;
        }

        public bool IsNormalScale()
        {
            return scale == normalScale;
        }

        public bool IsFasterSpeed()
        {
            return speed.Length() > normalSpeed.Length();
        }

        public bool IsSlowerSpeed()
        {
            return speed.Length() < normalSpeed.Length();
        }

        #endregion
    }
}
