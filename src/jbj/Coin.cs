/*
 * Sets up a falling coin pickup whose short id selects its pickup actor, its collected-effect
 * actor, its Value and its gravity. The static ActorFor picks the pickup actor for the base
 * constructor, and the constructor's switch picks the effect actor and Value for the same id.
 * ResetGravity then scales the board gravity by the same id. OnCollected swaps in the effect actor
 * and takes the coin out of motion and collision checks.
 */
using com.alremex.meat;
using com.galvetia.genericarcade;

namespace com.alremex.jbj {
    public class Coin : Pickup {
        public int Value { get; set; }
        private Actor actor_got_coin;
        /// <summary>
        /// ActorFor is static because it runs inside the base constructor call, before this
        /// instance's body. Example: id 16 gives actor_coin_pickup_100.
        /// </summary>
        public Coin(short id) : base(ActorFor(id)) {
            ID = id;
            // Starts the animation on a random frame within Anim.Length, so coins spawned together
            // do not animate in step.
            this.Actor.Frame = Movie.randRange(this.Actor.Anim.Length);
            ScannerIcon = Scanner.actor_coin_pickup;
            time_available = System.TimeSpan.FromSeconds(10);
            channel = 1 << 9 | 1 << 3 | 1 << 2 | 1;
            // Must match the cases in ActorFor and ResetGravity. Any id other than 4, 5, 6 or 16
            // falls to the default case and is worth 1.
            switch (id) {
                case 4:
                    actor_got_coin = Actor.FromPool(JBJGame.Game.actor_got_coin_50);
                    Value = 50;
                    break;
                case 5:
                    actor_got_coin = Actor.FromPool(JBJGame.Game.actor_got_coin_10);
                    Value = 10;
                    break;
                case 6:
                    actor_got_coin = Actor.FromPool(JBJGame.Game.actor_got_coin_5);
                    Value = 5;
                    break;
                case 16:
                    actor_got_coin = Actor.FromPool(JBJGame.Game.actor_got_coin_100);
                    Value = 100;
                    break;
                default:
                    actor_got_coin = Actor.FromPool(JBJGame.Game.actor_got_coin_1);
                    Value = 1;
                    break;
            }
            // ResetGravity switches on ID, so ID must already be set, as it is on the first line
            // of the constructor.
            ResetGravity();
        }
        /// <summary>
        /// Higher-value coins fall faster. Example: id 16 (100) uses 2 × BOARD_GRAVITY, id 4 (50)
        /// uses 1.8, and any unlisted id uses 1.5.
        /// </summary>
        public override void ResetGravity() {
            switch (ID) {
                case 4:
                    moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1.8f;
                    break;
                case 5:
                    moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1.7f;
                    break;
                case 6:
                    moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1.6f;
                    break;
                case 16:
                    moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 2f;
                    break;
                default:
                    moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1.5f;
                    break;
            }
        }
        /// <summary>
        /// Swaps in the collected-effect actor and clears both motions, so the effect stays where
        /// the coin was taken. Turning off CHECK_COLLISIONS keeps the coin from being collected
        /// again.
        /// </summary>
        public override void OnCollected() {
            Explosions.GotCoin(this.loc[0], this.loc[1]);
            Actor = actor_got_coin;
            HMotion = null;
            VMotion = null;
            setFlag(CHECK_COLLISIONS, false);
        }
        private static Actor ActorFor(short id) {
            switch (id) {
                case 4:
                    return Actor.FromPool(JBJGame.Game.actor_coin_pickup_50);
                case 5:
                    return Actor.FromPool(JBJGame.Game.actor_coin_pickup_10);
                case 6:
                    return Actor.FromPool(JBJGame.Game.actor_coin_pickup_5);
                case 16:
                    return Actor.FromPool(JBJGame.Game.actor_coin_pickup_100);
                default:
                    return Actor.FromPool(JBJGame.Game.actor_coin_pickup_1);
            }
        }
    }
}
