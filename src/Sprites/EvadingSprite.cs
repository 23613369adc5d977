using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MathPanic.Sprites
{
    /// <summary>
    /// Sprite that moves by its speed and moves away from the player when the player comes near
    /// </summary>
    class EvadingSprite : Sprite
    {
        #region Declarations
        /// <summary>
        /// Asked each frame for the player position to move away from.
        /// </summary>
        SpriteManager spriteManager;
        /// <summary>
        /// Fraction of the speed used for the sideways step away from the player.
        /// </summary>
        float evasionSpeedModifier;
        /// <summary>
        /// Distance in pixels within which the sprite starts to evade.
        /// </summary>
        int evasionRange;
        #endregion

        public override Vector2 direction
        {
            get
            {
                return speed;
            }
        }

        #region Constructors

        public EvadingSprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            string collisionCueName, SpriteManager spriteManager,
            float evasionSpeedModifier, int evasionRange, int scoreValue)
            : base(
            textureImage, position, frameSize, collisionOffset,
            currentFrame, sheetSize, speed, collisionCueName, scoreValue)
        {
            this.spriteManager = spriteManager;
            this.evasionSpeedModifier = evasionSpeedModifier;
            this.evasionRange = evasionRange;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update based on evading speed
        /// </summary>
        /// <param name="gameTime">Snapshot of all gaming elements</param>
        /// <param name="clientBounds">Main window</param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {

            // update position
            position += speed;

            // Within range, step sideways away from the player, mirroring ChasingSprite: a
            // vertical mover steps on X and a horizontal mover on Y, by its speed times the
            // evasion modifier.
            Vector2 playerPosition = spriteManager.GetPlayerPosition();
            if (Vector2.Distance(position, playerPosition) < evasionRange)
            {
                if (speed.X == 0)
                {
                    if (playerPosition.X < position.X)
                    {
                        position.X += Math.Abs(speed.Y) * evasionSpeedModifier;
                    }
                    else if (playerPosition.X > position.X)
                    {
                        position.X -= Math.Abs(speed.Y) * evasionSpeedModifier;
                    }
                }
                if (speed.Y == 0)
                {
                    if (playerPosition.Y < position.Y)
                    {
                        position.Y += Math.Abs(speed.X) * evasionSpeedModifier;
                    }
                    else if (playerPosition.Y > position.Y)
                    {
                        position.Y -= Math.Abs(speed.X) * evasionSpeedModifier;
                    }
                }
            }

            base.Update(gameTime, clientBounds);
        }

        #endregion

    }
}
