using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Shooter
{
	public enum ParticleType
	{
		Default,
		Engine,
		Explosion,
		Teleport,
		Death,
	}

	public class ParticleEngine
	{
		//connected to main Emitter
		public Vector2 EmitterLocation { get; set; }
		//Particle effect textures (model)
		private List<Texture2D> textures;
		//Particle list
		private List<Particle> particles;
		//Random Generator for proper numbers
		private Random random;
		//treshold for disappearing particles
		private byte degen;
		//amount of particles to generate every tick
		private int amount;
		//type of the particles to render
		public ParticleType type;

		//constructor for engine
		public ParticleEngine(List<Texture2D> textures, Vector2 location, byte degen, int amount, ParticleType type)
		{
			EmitterLocation = location;
			this.textures = textures;
			this.particles = new List<Particle>();
			this.random = new Random();
			this.degen = degen;
			this.amount = amount;
			this.type = type;
		}

		//main update called by the main project every tick to generate and reposition particles.
		public void Update(bool spawnnew)
		{
			// The count is fixed per engine and is added every tick whenever spawnnew is true.
			//creates new particles as defined by the amount
			if(spawnnew)
				for (int i = 0; i < amount; i++)
				{
					//add every particle to the generation queue (to be rendered)
					particles.Add(GenerateNewParticle());
				}
			//moves all particles based on their speed and calls their movehook
			for (int particle = 0; particle < particles.Count; particle++)
			{
				particles[particle].Update();
				// The index is stepped back after RemoveAt so the element shifted into this slot
				// is not skipped.
				if (particles[particle].TTL <= 0)
				{
					particles.RemoveAt(particle);
					particle--;
				}
			}
		}

		//generator for new particles
		private Particle GenerateNewParticle()
		{
			//chooses randomly for a model in the list of available particle models
			Texture2D texture = textures[random.Next(textures.Count)];
			//as defined by the main xna project.
			Vector2 position = EmitterLocation;
			//random generation of possibly direct particles distribution
			Vector2 direction = new Vector2((float)(random.NextDouble() * 2.0 - 1.0), (float)(random.NextDouble() * 2.0 - 1.0));
			//starting angle is constant 0 but could be randomly added
			float angle = 0;
			//minor random spin, either way
			float angularVelocity = 0.1f * (float)(random.NextDouble() * 2.0 - 1.0);
			//random size so no particle stream emerges.
			float size = (float)random.NextDouble();
			//default coloring for the model
			Color color = Color.White;

			switch(type)
			{
				case ParticleType.Default:
					color = new Color((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble());
					break;
				case ParticleType.Engine:
					color = new Color(0.0f, 0.5f, 1.0f);
					break;
				case ParticleType.Teleport:
					color = new Color(1.0f, 0.0f, 1.0f);
					// Teleport and explosion particles get a fixed size and a wider spread;
					// explosions spread furthest (2x).
					size = 1.5f;
					direction *= 1.5f;
					break;
				case ParticleType.Explosion:
					color = new Color(0.75f, 0.0f, 0.0f);
					size = 1.5f;
					direction *= 2.0f;
					break;
			}

			//lifetime generation based on random to see proper transparency work
			int lifetime = 40 + random.Next(40);

			//pass the generated particle on to been added
			return new Particle(texture, position, direction, angle, angularVelocity, color, size, lifetime, this.degen, this.type);
		}

		//main draw called by the main project per tick to place particles to screen
		public void Draw(SpriteBatch spriteBatch)
		{
			//draws all particles available to projectbatch
			for (int index = 0; index < particles.Count; index++)
			{
				particles[index].Draw(spriteBatch);
			}
		}
	}
}
