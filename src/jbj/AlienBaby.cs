/*
 * A ground-dwelling pickup that idles with random animation frames, can be seized by an
 * EnemySurfer and later dropped back into free fall. Each update counts ground ticks while not
 * idling or abducted, and every 15th tick has a chance to start an idle pose, which a timed
 * EVENT_UNIDLE ends by resetting frame, flag and counter. OnCaught swaps in the panic actor,
 * cancels idling and detaches motion; OnDropped reattaches the kept motion objects, seeded with
 * the enemy's horizontal velocity. The idle actor and both motion objects are excluded from pool
 * auto-release and freed explicitly in OnRemovedFromScene, and a dying sprite reports itself to
 * the world through OnBabyMutated.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
        public class AlienBaby : Pickup
        {
                /// <summary>
                /// True while an idle pose is showing; blocks new idles until EVENT_UNIDLE clears
                /// it.
                /// </summary>
                private bool idling;
                private int idle_counter;
                /// <summary>
                /// Ticks between idle chances; with 15, counts 15, 30, 45 each get one roll.
                /// </summary>
                private int idle_freq = 15;
                private const byte EVENT_UNIDLE = 1;


                /// <summary>
                /// Holds the pooled normal actor so it can be restored after the panic actor
                /// replaces it.
                /// </summary>
                private Actor actor_idle;


                public AlienBaby()
                        :base(com.alremex.meat.Actor.FromPool(JBJGame.Game.actor_alienbaby))
                { 
                        Actor.freeze();
                        Actor.Frame = 0;

                        actor_idle = Actor;
                        // Kept out of auto-release because it is swapped out during abduction yet
                        // still needed; OnRemovedFromScene frees it.
                        actor_idle.PoolAutoRelease = false;

                        ID = 11;
                        ScannerIcon = Scanner.actor_coin_pickup;
                        channel = 535;
                        // The motion objects are detached while held and reattached in OnDropped,
                        // so they must outlive that gap.
                        moveby_hm.PoolAutoRelease = false;
                        moveby_vm.PoolAutoRelease = false;
                        VMotion = null;
                        HMotion = null;
                        IsBeingChased = false;
                        idle_counter=0;
                }

                public override void OnRemovedFromScene()
                {
                        base.OnRemovedFromScene();
                        moveby_hm.PoolRelease();
                        moveby_vm.PoolRelease();
                        actor_idle.PoolRelease();
                }


                public override bool update()
                {

                        // Once a dropped baby lands, the panic look is replaced by the stored idle
                        // actor.
                        if (OnGround && (!IsBeingAbducted) && Actor == JBJGame.Game.actor_alienbaby_panic)
                        {
                                Actor = actor_idle;
                        }

                        //stand around?
                        if (OnGround && (!idling) && (!IsBeingAbducted))
                        {
                                idle_counter++;
                                // For example, counter 30 passes the modulo test and idles only if
                                // randRange(3) gives 0.
                                if(idle_counter%idle_freq==0)
                                if (Movie.randRange(3) == 0)
                                {
                                        Idle();
                                }

                                
                         
                        }
                        return base.update();
                }


                public override void timerEvent(byte id)
                {
                        if (id == EVENT_UNIDLE)
                        {
                                Actor.Frame = 0;
                                idling = false;
                                idle_counter = 0;
                        }

                }

                private void Idle()
                {
                        idling = true;
                        int r = Movie.randRange(8);
                        if (r <= 3)
                        {
                                Actor.Frame = 3;
                                // Values 0 to 3 show frame 3 only briefly (4 units); 4 to 7 hold a
                                // pose for 40.
                                setTimedEvent(4, EVENT_UNIDLE);
                        }
                        
                        switch (r)
                        {
                                case 4: Actor.Frame = 1; setTimedEvent(40, EVENT_UNIDLE); break;
                                case 5: Actor.Frame = 2; setTimedEvent(40, EVENT_UNIDLE); break;
                                case 6: Actor.Frame = 4; setTimedEvent(40, EVENT_UNIDLE); break;
                                case 7: Actor.Frame = 5; setTimedEvent(40, EVENT_UNIDLE); break;

                        }
                }


                public void Explode()
                {
                        kill();
                }


                public override void OnSpriteDied()
                {
                        base.OnSpriteDied();
                        JBJGame.World.OnBabyMutated(this);
                }


               

                public bool IsBeingChased
                {
                        get;
                        set;
                }
                public bool IsBeingAbducted
                {
                        get;
                        set;
                }

                /// <summary>
                /// While held, the baby carries no motion of its own and skips collision checks.
                /// </summary>
                public void OnCaught(EnemySurfer enemy)
                {
                        IsBeingAbducted = true;
                        Actor= JBJGame.Game.actor_alienbaby_panic;


                        //stop idling
                        setTimedEvent(0, 0);
                        idling = false;

                        HMotion = null;
                        VMotion = null;
                }
                public void OnDropped(EnemySurfer enemy)
                {

                        IsBeingChased = false;
                        IsBeingAbducted = false;
                        OnGround = false;
                        HMotion = moveby_hm;
                        VMotion = moveby_vm;

                        // Inherits the carrier's sideways speed so the drop continues the enemy's
                        // movement.
                        HMotion.Velocity = enemy.HVelocity;
                        VMotion.Velocity = 0;
                        
                        //add a very slight push so alien doesn't slow to zero, as this might result in the baby
                        //landing on the enemy.  done probably with lack of precision errors

                        HMotion.Velocity += (Movie.randRangeFloat(0.5f) - 1)*JBJGame.SRC_GRAPHICS_SCALE;



                        // Both resets start the fall fresh from the drop point rather than from
                        // stale pre-capture state.
                        ResetPreviousPosition();
                        ResetGravity();
                }

                public override bool doCollisionDetection()
                {
                        // Abducted babies report collision handled without running the base
                        // detection.
                        if (IsBeingAbducted)
                        {
                                return true;
                        }
                        return base.doCollisionDetection();
                }

        }
}
