/*
 * Computes a horizontal camera target that leads the player by up to `lookahead` units, blending
 * three terms: board speed, a held-direction value (`keyheld`), and the signed distance to the
 * nearest enemy. Each `Update` runs `SetTarget`, which calls `CalculateKeyheld` and then
 * `EnemyLookahead`, eases the target through the `Lerper` and clamps it near the player. The
 * constructor calls `Reset`, which reads the player's position, so the player must already exist.
 * `X` exposes the target, and `WrapLeft`/`WrapRight` shift position and target together by the
 * world width.
 */
using System;


using com.alremex.meat;
using com.alremex.generic;

namespace com.alremex.jbj {
  public class Camera {
    private Sprite sprite_target;
    private Sprite sprite_position;
    private Sprite sprite_safe_zone;
    private float safe_zone_width;

    /// <summary>
    /// Largest allowed gap between target and player, set to 8/18 of the game width (a width of
    /// 1800 gives 800).
    /// </summary>
    float lookahead;
    float target;
    float position;
    /// <summary>
    /// Kept in -1..1; its sign gives the direction being held.
    /// </summary>
    float keyheld;
    float enemies;

    const float WEIGHTING_ENEMIES_MAX = 0.75f;
    const float WEIGHTING_ENEMIES_MIN = 0.00f;
    /// <summary>
    /// Starts at zero, so enemies add nothing until `AdjustWeightingToEnemies` raises this weight.
    /// </summary>
    float weighting_enemies;

    float weighting_speed = 0.25f;

    const float WEIGHTING_KEYHELD_MAX = 0.75f;
    const float WEIGHTING_KEYHELD_MIN = 0.00f;
    /// <summary>
    /// Starts above `WEIGHTING_KEYHELD_MAX`, but the first `AdjustWeightingToKeyheld` call caps it
    /// at 0.75.
    /// </summary>
    float weighting_keyheld = 1.0f;

    /// <summary>
    /// While true, `SetTarget` leaves the safe-zone sprite where it is.
    /// </summary>
    bool at_rest;
    Lerper lerper_camera;

    public Camera() {
      safe_zone_width = JBJGame.SRC_GRAPHICS_SCALE * 64; // 32 player width, 16 enemy width, 16 camera safe zone
      lookahead = MenuMovie.GameWidth / 18f * 8f;

      lerper_camera = new Lerper();
      lerper_camera.MinVelocity = JBJGame.SRC_GRAPHICS_SCALE; 
      lerper_camera.Amount      = 0.1f;
      lerper_camera.Acceleration = JBJGame.Game.BOARD_ACCELERATION;

      keyheld = 0;
      // The rectangle is centred on x = 0 and spans the full world height, shifted down by half
      // the height so it covers the world.
      var safezone = new DrawableRect(-safe_zone_width, 0 - (JBJGame.World.Height/2), safe_zone_width * 2, JBJGame.World.Height);
      safezone.Fill = false;
      safezone.Color = MEATColor.Yellow;
      sprite_safe_zone = new Sprite(new Actor(safezone));
      sprite_safe_zone.loc[1] = JBJGame.World.Height/2;

      sprite_target = new Sprite(JBJGame.Game.actor_particles_static_circular_4);
      sprite_target.Tint = MEATColor.Red;
      sprite_target.loc[1] = JBJGame.World.Height/2;
      JBJGame.World.addSprite(sprite_target);

      sprite_position = new Sprite(JBJGame.Game.actor_particles_static_circular_4);
      sprite_position.Tint = MEATColor.Cyan;
      sprite_position.loc[1] = JBJGame.World.Height/2;
      Reset();
    }

    public void Reset() {
      Player player = JBJGame.Game.player;
      target = player.loc[0];
      position = player.loc[0];
      keyheld = 0;
      enemies = 0;
      at_rest = true;
    }

    public void Update() {
      SetTarget();
    }

    private void SetTarget() {
      Player player = JBJGame.Game.player;
      if (!at_rest) {
        sprite_safe_zone.loc[0] = player.loc[0];
      }

      // A dead player gets no lookahead; the target only eases back to the player.
      if (player.IsDead) {
        target = lerper_camera.Lerp(target, player.loc[0]);
      } else {
        CalculateKeyheld();
        EnemyLookahead();

        float board_velocity_ratio = player.HVelocity / JBJGame.Game.BOARD_MAX_H_VELOCITY;
        float w0 = lookahead * weighting_speed * board_velocity_ratio;

        float w1 = lookahead * weighting_keyheld * keyheld;
        float w2 = lookahead * weighting_enemies * enemies;

        // With lookahead 800, speed ratio 1, keyheld 1 at weight 0.75 and enemies 0.5 at weight
        // 0.75, the sum is 200 + 600 + 300 = 1100, which is clamped to 800.
        float target_lookahead = w0 + w1 + w2;

        // Clamp x values.
        if (Math.Abs(target_lookahead) > lookahead) {
          target_lookahead = target_lookahead < 0 ? -lookahead : lookahead;
        }

        float x = player.loc[0] + target_lookahead;
        target = lerper_camera.Lerp(target, x);
      }

      // Easing can leave the target lagging, so this hard limit keeps it within lookahead of the
      // player on both paths.
      if (Math.Abs(player.loc[0] - target) > lookahead) {
        target = (player.loc[0] - target) > 0 ? player.loc[0] - lookahead : player.loc[0] + lookahead;
      }

      // The camera counts as at rest only when the target is under 1 unit from the player and
      // horizontal velocity is exactly zero.
      if (Math.Abs(target - player.loc[0]) < 1 && player.HVelocity == 0) {
        at_rest = true;
      } else {
        at_rest = false;
      }


      sprite_target.loc[0] = target;
    }

    private void CalculateKeyheld() {
      Player player = JBJGame.Game.player;

      if (((JetBoard)player.Board).JumpLock) {
        // Lerp with amount 1 returns its second argument, so jump lock snaps keyheld to -1 or 1.
        switch (player.Board.Direction) {
          case Directions.Left:
            keyheld = Lerp(keyheld, -1f, 1f);
            break;
          case Directions.Right:
            keyheld = Lerp(keyheld, 1f, 1f);
            break;
          default:
            break;
        }
      } else if (player.Board.HorizontalThrustActive) {

        switch (player.Board.Direction) {
          case Directions.Left:
            // Holding the same way grows keyheld slowly (0.003 per call, about 333 calls from 0 to
            // 1), while reversing drains it faster (0.04 per call) and stops at zero instead of
            // crossing.
            if (keyheld <= 0) {
              keyheld -= 0.003f;
              if (keyheld < -1.0f) {
                keyheld = -1.0f;
              }
            } else {
              keyheld -= 0.04f;
              if (keyheld < 0.0f) {
                keyheld = 0.0f;
              }
            }
            break;
          case Directions.Right:
            if (keyheld >= 0.0f) {
              keyheld += 0.003f;
              if (keyheld > 1.0f) {
                keyheld = 1.0f;
              }
            } else {
              keyheld += 0.04f;
              if (keyheld > 0.0f) {
                keyheld = 0.0f;
              }
            }
            break;
          default: break;
        }
      } else {
        // Decay by 2% toward zero happens only when velocity and keyheld don't share a sign.
        if (player.HVelocity * keyheld <= 0)
          keyheld = Lerp(keyheld, 0.0f, 0.02f);
        sprite_target.hide();
      }
    }

    private void EnemyLookahead() {
      Player player = JBJGame.Game.player;
      float enemy_distance = float.MaxValue;
      int enemy_direction = 0;

      Sprite enemy_sprite;

      if (((JetBoard)player.Board).JumpLock) {
        switch (player.Board.Direction) {
          case Directions.Left:
            // Lerp with amount 1 ignores keyheld here and returns ±1; the weights are left
            // unchanged.
            this.enemies = Lerp(keyheld, -1f, 1f);
            break;
          case Directions.Right:
            this.enemies = Lerp(keyheld, 1f, 1f);
            break;
          default:
            break;
        }
        return;
      }

      for (enemy_sprite = JBJGame.World.Enemies.Root; enemy_sprite != null; enemy_sprite = enemy_sprite.next) {
        if ((enemy_sprite is IEnemy) && enemy_sprite is Character) {
          float threat = (enemy_sprite as Character).RealDistanceFromPlayer;

          // A threat whose sign matches the facing counts as 25% closer, and one on the other side
          // is ignored once keyheld is past 0.9 toward the facing.
          switch (player.Direction) {
            case Directions.Left:
              if (threat < 0) {
                threat *= 0.75f;
              } else if (threat > 0 && keyheld < -0.9f) { // Too far behind
                threat = float.MaxValue;
              }
              break;
            case Directions.Right:
              if (threat > 0) {
                threat *= 0.75f;
              } else if (threat < 0 && keyheld > 0.9f) {
                threat = float.MaxValue;
              }
              break;
          }

          // Strict comparison keeps the first enemy found on ties; a zero distance gives direction
          // 1.
          if (Math.Abs(threat) < enemy_distance) {
            enemy_distance = Math.Abs(threat);
            enemy_direction = (threat < 0 ? -1 : 1);
          }
        }
      }

      // This also covers no enemies at all, since the distance stays at `float.MaxValue`; the
      // weight then moves back toward keyheld.
      if (enemy_distance > MenuMovie.GameWidth * 0.75f) {
        this.enemies = Lerp(this.enemies, 0f, 0.016f);
        AdjustWeightingToKeyheld();
        return;
      }

      // With lookahead 800 and a distance of 400, the value is 0.5, which is then multiplied by
      // the direction.
      float percentage = (enemy_distance / lookahead); // 0.0f -> 1.0f +
      if (percentage > 1) {
        percentage = 1f;
      }

      this.enemies = Lerp(this.enemies, percentage * enemy_direction, 0.05f);
      AdjustWeightingToEnemies();
    }

    /// <summary>
    /// The weight shifts toward enemies at 0.03 per call, twice as fast as
    /// `AdjustWeightingToKeyheld` shifts it back; keyheld's weight floors at zero.
    /// </summary>
    private void AdjustWeightingToEnemies() {
      weighting_enemies = weighting_enemies + 0.03f;
      if (weighting_enemies > WEIGHTING_ENEMIES_MAX) {
        weighting_enemies = WEIGHTING_ENEMIES_MAX;
      }

      weighting_keyheld = weighting_keyheld - 0.03f;
      if (weighting_keyheld < 0) {
        weighting_keyheld = 0;
      }
    }

    private void AdjustWeightingToKeyheld() {
      weighting_enemies = weighting_enemies - 0.015f;
      if (weighting_enemies < 0) {
        weighting_enemies = 0;
      }

      weighting_keyheld = weighting_keyheld + 0.015f;
      if (weighting_keyheld > WEIGHTING_KEYHELD_MAX) {
        weighting_keyheld = WEIGHTING_KEYHELD_MAX;
      }
    }

    private void AdjustPosition() {
      Player player = JBJGame.Game.player;



      sprite_position.loc[0] = position;
    }

    /// <summary>
    /// An amount of 0 returns value1 and 1 returns value2; 0.05 moves 5% of the remaining gap.
    /// </summary>
    public static float Lerp(float value1, float value2, float amount) {
      float result = ((value2 - value1) * amount);
      return value1 + result;
    }

    public float X {
      // The cast to int truncates toward zero, while the setter writes the target directly with no
      // easing.
      get { return (int)target; }
      set { target = value; }
    }

    public void WrapLeft() {
      // Shifting position and target by the same amount keeps the gap between them unchanged.
      position += JBJGame.World.Width;
      target += JBJGame.World.Width;
    }

    public void WrapRight() {
      position -= JBJGame.World.Width;
      target -= JBJGame.World.Width;
    }
  }
}
