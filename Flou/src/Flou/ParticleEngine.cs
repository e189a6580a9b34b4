/*
 * Keeps a list of simple sprite particles. spawn fills the list, update moves and ages each
 * particle once per call, and draw renders them with additive blending. initialize must supply the
 * texture map before draw, because draw looks textures up there and every sprite uses a pivot
 * taken from the DEFAULT texture. A particle can wait out a delay before it moves, ages or
 * appears, and it is dropped from the list once its lifetime goes below zero. halt freezes every
 * live particle so it neither moves nor ages.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Flou
{
    public class ParticleEngine
    {
        public enum Type { DEFAULT, TOUCH, BRIDGE, RAINBOW }

        private class Particle
        {
            public bool halt;
            public Vector2 position;
            public Vector2 speed;
            public float delay;
            public float lifetime;
            public float rotation;
            public Type type;
        }
        /// <summary>
        /// A fixed seed makes the random offsets repeat in the same sequence on every run.
        /// </summary>
        private Random _rnd = new Random(12345);
        private List<Particle> _particles;
        private Vector2 _origin = new Vector2();
        private Dictionary<Type,Texture2D> _textures;

        public ParticleEngine() {
            _particles = new List<Particle>();
        }

        public void initialize(Dictionary<Type, Texture2D> textures)
        {
            _textures = textures;
            // The pivot is the centre of the DEFAULT texture, found by integer division (a
            // 33-pixel width gives 16), and it is used for every type; the lookup throws if
            // DEFAULT is absent.
            _origin.X = textures[Type.DEFAULT].Width / 2;
            _origin.Y = textures[Type.DEFAULT].Height / 2;
        }

        public void spawn(Vector2 begin, Vector2 end, int amount, double lifetime, double lifeRandom, double posRandom, double speedX, double speedY, double speedXRandom, double speedYRandom, Type type  )
        {
            spawn(begin, end, amount, lifetime, lifeRandom, posRandom, speedX, speedY, speedXRandom, speedYRandom, type, false, 0);
        }

        public void spawn(Vector2 begin, Vector2 end, int amount, double lifetime, double lifeRandom, double posRandom, double speedX, double speedY, double speedXRandom, double speedYRandom, Type type,bool halt)
        {
            spawn(begin, end, amount, lifetime, lifeRandom, posRandom, speedX, speedY, speedXRandom, speedYRandom, type, halt, 0);
        }
        /// <summary>
        /// Particle i is placed at begin + (end - begin) * i / amount, so with begin 0, end 100 and
        /// amount 4 the X values are 0, 25, 50 and 75, and the end point itself is never reached.
        /// Lifetime, position and speed each get a random addition in [0, range), so the spread is
        /// one-sided for a non-negative range. An amount of zero or less adds nothing.
        /// </summary>
        public void spawn(Vector2 begin, Vector2 end, int amount, double lifetime, double lifeRandom, double posRandom, double speedX, double speedY, double speedXRandom, double speedYRandom, Type type, bool halt,float delay)
        {
            double xDistance = end.X - begin.X;
            double yDistance = end.Y - begin.Y;
            for (int i = 0; i < amount; i++)
            {
                Particle particle = new Particle();
                particle.halt = halt;
                particle.lifetime = (float)(_rnd.NextDouble() * lifeRandom + lifetime);

                particle.position = new Vector2((float)(begin.X + _rnd.NextDouble() * posRandom + xDistance / amount * i),
                                                (float)(begin.Y + _rnd.NextDouble() * posRandom + yDistance / amount * i));

                particle.speed = new Vector2((float)(speedX + _rnd.NextDouble() * speedXRandom),
                                                (float)(speedY + _rnd.NextDouble() * speedYRandom));
                particle.type = type;
                particle.delay = delay;
                _particles.Add(particle);
            }
        }

        public void update() {
            for (int i = 0; i < _particles.Count; i++) {
                Particle particle = _particles[i];

                // The delay counts down on every call, even for halted particles; once it runs
                // out, lifetime drops 0.4 per call, so a lifetime of 10 lasts about 25 moving
                // updates.
                particle.delay --;
                if (particle.delay <= 0) 
                {
                    if (!particle.halt)
                    {
                        particle.position.X += particle.speed.X;
                        particle.position.Y += particle.speed.Y;
                        particle.lifetime -= 0.4f;
                    }
                    
                    if (particle.lifetime < 0) 
                    {
                        // Stepping i back keeps the element that slid into slot i from being
                        // skipped.
                        _particles.RemoveAt(i);
                        i--;
                    }
                } 
            }
        }

        public void halt(bool value)
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                _particles[i].halt = value;
            }
        }

        public void draw(SpriteBatch spritebatch) {
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            for (int i = 0; i < _particles.Count; i++)
            {

                Particle particle = _particles[i];
                if (particle.delay <= 0)
                {
                    Texture2D t = _textures[Type.DEFAULT];
                    // Types missing from the map fall back to the DEFAULT texture.
                    if (_textures.ContainsKey(particle.type)) t = _textures[particle.type];
                    spritebatch.Draw(t, particle.position, t.Bounds,Color.White, particle.rotation, _origin, 1.0f, SpriteEffects.None, 0.0f);
                }
            }
            spritebatch.End();
        }

    }
}
