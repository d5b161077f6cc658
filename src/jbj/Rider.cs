/*
 * Moves a character together with a board. Each update runs the UpdateActor hook, wraps the rider
 * across the world edges unless the board is locked to the player, then refreshes AbsoluteVelocity
 * before the base update. Velocity reads and writes go either to the board's motions or to the
 * rider's own, depending on the lock and on State 0, which the Board setter sets. Teleporting in
 * hides and freezes the board, and timer 128 brings it back.
 */
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.meat.util;

namespace com.alremex.jbj
{
	public class Rider : Character
	{
		private Board board;
		protected MoveBy motion_h, motion_v;

		/// <summary>
		/// Reused on every update to compute AbsoluteVelocity without creating a new vector.
		/// </summary>
		protected MEATVector vector_absolute_velocity = new MEATVector();

		public Rider(Actor actor) : base(actor)
		{
			Construct();
		}

		public Rider(Board board, Actor actor) : base(actor)
		{
			// Construct runs first so the motions exist before the Board setter attaches the rider
			// and sets State to 0.
			Construct();
			Board = board;
		}

		protected override void RenderAdditionalSpritesWithCollisionShader(float h, float v, Graphics g)
		{
			// While the board carries the rider, the board and its attachment are drawn with it: h
			// - loc[0] + Board.loc[0] turns the board's world offset from the rider into a screen
			// position, and the attachment adds its own offset from the board.
			if (Board.CarryingRider)
			{
				Board.BoardSprite.drawToScreen(h - loc[0] + Board.loc[0], v - loc[1] + Board.loc[1], g);
				Board.Attachment.drawToScreen(h - loc[0] + Board.loc[0] + Board.Attachment.loc[0],
					v - loc[1] + Board.loc[1] + Board.Attachment.loc[1], g);
			}
		}

		private void Construct()
		{
			motion_v = new MoveBy();
			motion_v.Acceleration = Game.BOARD_GRAVITY;
			motion_v.AccelerationMode = Motion.Mode.ADD;
			motion_v.MaxVelocity = Game.BOARD_MAX_V_VELOCITY;

			motion_h = new MoveBy();
			motion_h.Acceleration = 0;
			motion_h.AccelerationMode = Motion.Mode.MULTIPLY;
			// Game returns JBJGame.Game, so this cap is 1.5 times BOARD_MAX_H_VELOCITY.
			motion_h.MaxVelocity = Game.BOARD_MAX_H_VELOCITY + JBJGame.Game.BOARD_MAX_H_VELOCITY / 2f;

			TrackPreviousCollisionBounds = true;
		}

		public override bool update()
		{
			UpdateActor();

			//Don't allow the rider to wrap around the screen, if they are locked to a player whose
			//camera won't wrap around.
			if (!Board.LockedToPlayer)
			{
				// A rider past either edge moves by one world width, and the camera moves with it.
				// For example, width 2000 and x -5 give 1995. The previous horizontal position is
				// then reset, because it was recorded on the other side of the world.
				if (loc[0] < 0)
				{
					loc[0] += JBJGame.World.Width;
					JBJGame.World.CameraX += JBJGame.World.Width;

					ResetPreviousPositionH();
				}

				else if (loc[0] > JBJGame.World.Width)
				{
					loc[0] -= JBJGame.World.Width;
					JBJGame.World.CameraX -= JBJGame.World.Width;

					ResetPreviousPositionH();
				}
			}

			CalculateAbsoluteVelocity();

			return base.update();
		}

		private void CalculateAbsoluteVelocity()
		{
			vector_absolute_velocity[0] = HVelocity;
			vector_absolute_velocity[1] = VVelocity;
			AbsoluteVelocity = vector_absolute_velocity.Length;
		}

		//Hide the board while teleporting in.
		public override void TeleportIn()
		{
			// The board is hidden and its motion updates stop; timer 128 in timerEvent reverses
			// both.
			board.hide();

			//Hold up the board motions while teleport-in.
			board.setFlag(UPDATE_HMOTION, false);
			board.setFlag(UPDATE_VMOTION, false);

			base.TeleportIn();
		}

		public override void TeleportOut()
		{
			base.TeleportOut();
			board.HMotion = null;
			board.VMotion = null;

			board.hide();
		}

		/// <summary>
		/// Called when a timer has expired.
		/// </summary>
		/// <param name="id">The timer id that has expired.</param>
		public override void timerEvent(byte id)
		{
			//The carried board has respawned.
			if (id == 128)
			{
				// For timer 128 the base handler still runs before the board is shown again; other
				// ids only go to the base.
				base.timerEvent(id);
				
				board.show();
				board.setFlag(UPDATE_HMOTION, true);
				board.setFlag(UPDATE_VMOTION, true);
				return;
			}

			base.timerEvent(id);
		}

		public virtual void ThrustAction()
		{
		}

		public virtual void OnLanding()
		{
		}

		public virtual void UpdateActor()
		{
		}

		public float AbsoluteVelocity
		{
			get;
			private set;
		}

		protected JBJGame Game
		{
			get
			{
				return JBJGame.Game;
			}
		}

		public Directions Direction
		{
			get
			{
				if (FlipHorizontal)
				{
					return Directions.Right;
				}

				return Directions.Left;
			}
		}

		public override int HealthBarOffset
		{
			get
			{
				return JBJGame.SRC_GRAPHICS_SCALE * 5;
			}
		}

		public override Directions HealthBarPositioning
		{
			get
			{
				return Directions.Up;
			}
		}

		public float HVelocity
		{
			get
			{
				// The getter uses the board's motion when it is locked to the player, and the
				// setter when State is 0. Without a motion the getter returns 0 and the setter
				// does nothing.
				if (Board.LockedToPlayer)
				{
					return board.HMotion.Velocity;
				}

				if (HMotion != null)
				{
					return HMotion.Velocity;
				}

				return 0;
			}
			set
			{
				Motion motion;

				if (State == 0)
				{
					motion = board.HMotion;
				}
				else if (HMotion != null)
				{
					motion = HMotion;
				}
				else
				{
					return;
				}

				motion.Velocity = value;
			}
		}

		public float VVelocity
		{
			get
			{
				// Uses the board's vertical motion in State 0 and the rider's own otherwise; with
				// neither, the getter returns 0 and the setter is ignored.
				if (State == 0)
				{
					return board.VMotion.Velocity;
				}
				else if (VMotion != null)
				{
					return VMotion.Velocity;
				}

				return 0;
			}
			set
			{
				Motion motion;

				if (State == 0)
				{
					motion = board.VMotion;
				}
				else if (VMotion != null)
				{
					motion = VMotion;
				}
				else
				{
					return;
				}

				motion.Velocity = value;
			}
		}

		/// <summary>
		/// Board this player is holding. When set, it instantly places itself
		/// in the same location as its new owner.
		/// </summary>
		public virtual Board Board
		{
			get
			{
				return board;
			}
			set
			{
				// value must not be null, since AddRider is called on it. State 0 routes the
				// velocity members to the board's motions.
				board = value;
				board.AddRider(this);
				State = 0;
			}
		}
	}//end Rider
}
