/*
 * Updates and draws particle effects as a sprite. Particles and idle emitters live in static
 * doubly linked caches shared by every system, so recycled objects pass between systems; each
 * system keeps its own linked list of active emitters plus a permanent main emitter. EmitParticles
 * takes an emitter from the cache, sets its origin and starts it, while AddParticles feeds the
 * main emitter directly. Each update advances the active emitters and then the main emitter's
 * particles, and drawToScreen draws them in the same order.
 */
using System;

namespace com.alremex.meat.particles
{
    public class ParticleSystem : com.alremex.meat.Sprite {
        // Class Variables
        private static int initial_capacity = 0;

        // Constants
	    public const int ANIMATION_ANIMATE   = 0;
	    public const int ANIMATION_RANDOMIZE = 1;
    
        // Instance Variables
        private com.alremex.meat.Drawable drawable;
        private int n_generated  = 0;  // number of particles generated
        private int n_destroyed  = 0;  // number of particles destroyed
        private int n_active     = 0;  // number of particles currently generating each frame
        private bool initialized = false;
        private com.alremex.meat.MEATVector vector;

        // Class Variables
        private static int particle_count       = 0;  // an arbitrary count of the number of particles in in this object (in a linked list).
        /// <summary>
        /// Head of the shared particle cache: RetrieveParticle pops from it, and StashParticle and
        /// CreateParticle push onto it.
        /// </summary>
        private static Particle particles_inactive = null;  // an object cache for particles which can be used in emitters
        /// <summary>
        /// Head of the shared idle-emitter cache, filled by StashEmitter and drained by
        /// RetrieveEmitter.
        /// </summary>
        private static ParticleEmitter emitters_inactive = null;  // an object cache for emitters which can be used in particle systems

        private DateTime last_update;

        // store emitters in a linked list
        private ParticleEmitter emitters_active = null;
        /// <summary>
        /// Permanent emitter built in SetDefaults; it is not in emitters_active, so it is updated,
        /// drawn and flushed separately.
        /// </summary>
        private com.alremex.meat.particles.ParticleEmitter emitter_main = null;

        public static int InitialCapacity {
	        get {return initial_capacity;}
    	    set {
                // Clearing this flag keeps the next update from running the debug tests.
                run_debug_tests = false;
    	        // The capacity only grows: setting 100 and then 50 leaves 100. Particles are
    	        // created until the total ever created reaches the value, so the second call
    	        // creates none.
    	        initial_capacity = Math.Max(value, initial_capacity);

                while (particle_count < value)
    	            ParticleSystem.CreateParticle();
            }
        }

        
        private void RunDebugTests() {
            RunDrawSpeedTest();
        }

        private static TestParticle[] test_array = null;

        public static bool run_debug_tests = false;



        /// <summary>
        /// Loads 10000 particles at the origin through the main emitter and times one full draw
        /// pass.
        /// </summary>
        private void RunDrawSpeedTest() {
            MEAT.Platform.Debug("<**** RUNNING PARTICLE DRAW SPEED TEST ***>*");
            com.alremex.meat.particles.ParticleSystem.InitialCapacity = 10000;

            ParticleEmitterState state = new ParticleEmitterState();
            state.Actor = com.alremex.jbj.JBJGame.Game.actor_particles_static_hollowbox_5;
            AddParticles(state, 0, 0, 10000);

            var g = MEAT.Platform.Graphics;
            g.BeginRendering();
            var start = DateTime.Now;
            draw(0, 0, g);
            g.EndRendering();
            var t = DateTime.Now - start;
            MEAT.Platform.Debug("Iterating through " + particle_count + " particles took " + t.TotalMilliseconds);
        }

        /// <summary>
        /// Times constructing 10000 TestParticle values against walking the shared particle cache.
        /// </summary>
        private void RunIterationSpeedTest() {
            MEAT.Platform.Debug("*******************************************************");
            com.alremex.meat.particles.ParticleSystem.InitialCapacity = 10000;
            test_array = new TestParticle[10000];
            DateTime start;
            for (int i = 0; i < 10000; i++) {
                test_array[i] = new TestParticle();
            }
            start = DateTime.Now;
            for (int i = 0; i < 10000; i++) {
                test_array[i] = new TestParticle();
            }
            var t2 = DateTime.Now - start;
            MEAT.Platform.Debug("Iterating through " + 10000 + " structs took " + t2.TotalMilliseconds);

            start = DateTime.Now;
            for (Particle p = particles_inactive; p != null; p = p.next) {
                
            }
            t2 = DateTime.Now - start;
            MEAT.Platform.Debug("Iterating through " + 10000 + " classes took " + t2.TotalMilliseconds);

            MEAT.Platform.Debug("*******************************************************");


        }

        /// <summary>
        /// Walks the shared cache and logs how many particles are idle.
        /// </summary>
        public static void CountInactiveParticles() {
            int count = 0;
            for (Particle p = particles_inactive; p != null; p = p.next)
                count++;
            MEAT.Platform.Debug("*****************************************************************");
            MEAT.Platform.Debug("**       " + count + " inactive particles in system       **");
            MEAT.Platform.Debug("*****************************************************************");

        }

        private int n_particle_frames = -1;
        private int n_particle_frames_deviation = -1;

        /// <summary>
        /// SetDefaults builds and activates the main emitter, so it exists before any other call.
        /// </summary>
        public ParticleSystem(float graphics_scale) {
            GraphicsScale = graphics_scale;
            this.SetDefaults();
        }

        private void SetDefaults() {
            emitter_main = new ParticleEmitter();
            emitter_main.IsPermanent = true;
            emitter_main.Activate(this);
            last_update = DateTime.Now;
            vector = new com.alremex.meat.MEATVector(1,0);
        }
        
        /// <summary>
        /// Remove all particles and emitters from the particle system.
        /// </summary>
        public void Flush() {
            // The successor is read before Flush because flushing may move the emitter to the idle
            // cache, which would relink its next.
            for (ParticleEmitter i = emitters_active, j; i != null; i = j) {
                j = i.next;
        	    i.Flush();
            }
    	    emitter_main.Flush();
        }

        public ParticleEmitter RetrieveEmitter() {
            // Takes the head of the idle cache, or builds a new emitter when the cache is empty,
            // clears the new head's back link, and then links the emitter into the active list.
            ParticleEmitter e = emitters_inactive;
            if (e == null)
                e = new ParticleEmitter();
    	    emitters_inactive = e.next;
    	    if (emitters_inactive != null)
    	        emitters_inactive.previous = null;
            ActivateEmitter(e);
            return e;
        }

        /// <summary>
        /// Remove an emitter from the cache of inactive emitters and
    	/// insert it into the list of active emitters. Activates the
    	/// emitter as a side effect.
        /// </summary>
        /// <param name="emitter">
        /// 	- The emitter to be activated.
        /// </param>
        public void ActivateEmitter(ParticleEmitter emitter) {
            // Pushes onto the head of the active list in constant time; the emitter must already
            // be off the idle cache, which RetrieveEmitter ensures.
            emitter.next = emitters_active;
    	    emitter.previous = null;
    	    if (emitters_active != null)
    	        emitters_active.previous = emitter;
    	    emitters_active = emitter;
    	    emitter.Activate(this);
        }

        public void EmitParticles(ParticleEmitterState state, float x, float y, int n_particles, int n_frames) {
            // Shorthand with zero iterations and zero pause frames.
            EmitParticles(state, x, y, n_particles, n_frames, 0, 0);
        }

        public void EmitParticles(ParticleEmitterState state, float x, float y, int n_particles, int n_frames, int n_iterations, int frames_pause) {
            ParticleEmitter e = RetrieveEmitter();
    	    e.OriginX = x;
    	    e.OriginY = y;
            e.EmitParticles(state, n_particles, n_frames, n_iterations, frames_pause);
        }

        public void StashEmitter(ParticleEmitter emitter) {
            // Unlinks the emitter from the active list, moving the head on when it was first, then
            // pushes it onto the idle cache and resets it with Initialize.
            if (emitter.next != null) emitter.next.previous = emitter.previous;
    	    if (emitter.previous != null) emitter.previous.next = emitter.next;
    	    if (this.emitters_active == emitter) emitters_active = emitter.next;
    	    if (emitters_inactive != null) emitters_inactive.previous = emitter;
    	    emitter.next = emitters_inactive;
    	    emitter.previous = null;
    	    emitters_inactive = emitter;
    	    emitter.Initialize();
        }

        override public bool update() {
            // The debug tests run only when the flag has been set, once, and then the flag is
            // cleared.
            if (run_debug_tests) {
                RunDebugTests();
                run_debug_tests = false;
            }

    	    // f holds the successor before update, since an emitter stashed during its update
    	    // would have next pointing into the idle cache.
    	    for(ParticleEmitter e = emitters_active, f; e != null; e = f) {
    	        f = e.next;
    		    e.update();
    		}
    		// The main emitter is not in the active list, so its particles are updated here.
    		emitter_main.UpdateParticles();
    		
            return base.update();
    	    
        }

        private static void CreateParticle() {
            // Adds one particle to the head of the shared cache. particle_count counts every
            // particle created, idle or in use, and the debug line reports growth beyond
            // InitialCapacity.
            Particle p = new Particle();
            if (particles_inactive != null)
    	        particles_inactive.previous = p;
    	    p.next = particles_inactive;
    	    particles_inactive = p;
    	    particle_count++;
    	    if (particle_count > InitialCapacity) 
                MEAT.Platform.Debug("Created " + particle_count + " particles.");
        }

        public override bool drawToScreen(float h, float v, com.alremex.meat.Graphics g) {
            // g must be an XnaGraphics; any other Graphics throws InvalidCastException here.
            com.alremex.meat.platform.xna.XnaGraphics x = (com.alremex.meat.platform.xna.XnaGraphics)g;
            for(ParticleEmitter i = emitters_active; i != null; i = i.next)
                i.DrawParticles(h, v, x);
            emitter_main.DrawParticles(h, v, x);

            // Resets opacity, scale and tint after the particle draws, so later drawing starts
            // from opacity 1, unit scale and white.
            g.Opacity = 1;
            g.ScaleX = 1;
            g.ScaleY = 1;
            g.Tint = com.alremex.meat.MEATColor.White;

            return true;
        }

        public void AddParticles(ParticleEmitterState state, float x, float y, int n) {
            // Particles go straight to the main emitter at (x, y) rather than to a pooled emitter.
            if (!initialized) Initialize();
			emitter_main.OriginX = x;
			emitter_main.OriginY = y;
            emitter_main.AddParticles(state, n);
        }

        public void StashParticle(Particle p) {
    		// p's old links are overwritten, so it has to be unlinked from its emitter's list
    		// before this call.
    		if (particles_inactive != null)
    			particles_inactive.previous = p;
    		p.next = particles_inactive;
    		p.previous = null;
    		particles_inactive = p;
        }

        public Particle RetrieveParticle() {
            // An empty cache gets a new particle, so the result is never null; the popped particle
            // keeps its old next link.
            if (particles_inactive == null) {
        		CreateParticle();
        	}
    	
    		// use the first particle in the cache
    		Particle p = particles_inactive;
    		particles_inactive = p.next;
    		if (particles_inactive != null)
    			particles_inactive.previous = null;
    		return p;
        }

        override public com.alremex.meat.Actor Actor {
            get {
                return base.Actor;
            }
            set {
                base.Actor = value;
            }
        }

        public float GraphicsScale { get; set; }

        /// <summary>
        /// Flushes every emitter before the base class handles the sprite's death.
        /// </summary>
        override public void OnSpriteDied() {
            Flush();
            base.OnSpriteDied();
        }

    }

}
