/*
 * Fires confetti bursts into a shared particle container found in the scene by the name
 * GlobalParticles. Each public method looks up and caches that container on first use. It then
 * builds six particle descriptions of 30 particles each, 180 in all, and hands them to the
 * container, which spawns the pooled views. Corner bursts launch from both lower sides with
 * gravity and friction. Top bursts spawn along a line across the top with neither.
 */
using Bellalin.Common.Models;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Particles;

namespace Bellalin.Unity.Assets.Particles
{
	internal static class ConfettiMachine
	{
		private static ParticleContainerView particles;

		public static void FireConfettiFromBottomCorners()
		{
			// Unity's overloaded null check also treats a destroyed component as null, so after
			// the old container is destroyed it is looked up again. If no object carries that
			// name, Find returns null and the GetComponent call throws.
			if (ConfettiMachine.particles == null)
			{
				ConfettiMachine.particles = UnityEngine.GameObject.Find("GlobalParticles").GetComponent<ParticleContainerView>();
			}
			// Each call adds a separate 30-particle burst, so both corners get squares, circles
			// and triangles.
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Square, true);
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Circle, true);
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Triangle, true);
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Square, false);
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Circle, false);
			ConfettiMachine.AddParticlesFromCorner(ConfettiMachine.particles, ParticleName.Triangle, false);
		}

		public static void FireConfettiFromTop()
		{
			if (ConfettiMachine.particles == null)
			{
				ConfettiMachine.particles = UnityEngine.GameObject.Find("GlobalParticles").GetComponent<ParticleContainerView>();
			}
			// Each of the three shapes is added twice, giving two 30-particle bursts per shape
			// across the top.
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Square);
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Circle);
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Triangle);
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Square);
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Circle);
			ConfettiMachine.AddParticlesFromTop(ConfettiMachine.particles, ParticleName.Triangle);
		}

		/// <summary>
		/// The left side spawns at x -11 to -10 and fires at 40 to 80 degrees, up and to the right.
		/// The right side spawns at x 9 to 10 and fires at 140 to 100 degrees, which is the mirror
		/// image (180 minus each angle), up and to the left. Both sides start at y -4 with speeds
		/// of 14 to 24.
		/// </summary>
		private static void AddParticlesFromCorner(ParticleContainerView particles, ParticleName name, bool leftSide)
		{
			int numberOfParticles = 30;
			ParticleDescription particleDescription = new ParticleDescription(name, false);
			int minimumTheta = leftSide ? 40 : 140;
			int maximumTheta = leftSide ? 80 : 100;
			int minimumSpeed = 14;
			int maximumSpeed = 24;
			int minimumX = leftSide ? -11 : 9;
			int maximumX = leftSide ? -10 : 10;
			particleDescription.Emit(numberOfParticles).Over(0.125f).RunFor(4f).Spin(96f).WithFriction(0.0225f).FadeOut(5f).StartingSpeedUsingTheta(minimumTheta, maximumTheta, minimumSpeed, maximumSpeed).WithGravity(-0.08f).WithStartingOpacity(1f).WithRandomStartingColor(BlockTypeCollisionMaskHelper.GetCollisionMaskIncludingGenericWildcards(BlockType.Wildcard)).ScaleBetween(0.2f, 0.8f).StartingBetween(minimumX, -4f, maximumX, -4f).AtZ(0f);
			particles.AddParticle(particleDescription);
		}

		private static void AddParticlesFromTop(ParticleContainerView particles, ParticleName name)
		{
			int numberOfParticles = 30;
			ParticleDescription particleDescription = new ParticleDescription(name, false);
			int minimumX = -10;
			int maximumX = 10;
			// Compared with the corner burst, this one uses Over(0.5), RunFor(8) and half the
			// spin. It sets no gravity or friction and spawns along a line from x -10 to 10 at y
			// 7.
			particleDescription.Emit(numberOfParticles).Over(0.5f).RunFor(8f).Spin(48f).StartingSpeedsBetween(0f, 0f, -1f, -2f).WithStartingOpacity(1f).WithRandomStartingColor(BlockTypeCollisionMaskHelper.GetCollisionMaskIncludingGenericWildcards(BlockType.Wildcard)).ScaleBetween(0.2f, 0.8f).FadeOut(4f).StartingBetween(minimumX, 7f, maximumX, 7f).AtZ(0f);
			particles.AddParticle(particleDescription);
		}
	}
}
