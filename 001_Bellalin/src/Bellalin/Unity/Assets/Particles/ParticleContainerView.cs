/*
 * Spawns pooled particle views under this object's transform from particle descriptions, and can
 * tear them all down at once by soft-destroying them and moving itself under the view pool root.
 */
using Bellalin.Common.Models.Particles;
using Bellalin.Unity.Assets.Games;
using UnityEngine;

namespace Bellalin.Unity.Assets.Particles
{
	public class ParticleContainerView : MonoBehaviour
	{
		public GameObject ParticlePrefab;

		private bool isDestroyed;

		/// <summary>
		/// One placeholder object is passed to the view factory as the model for every particle
		/// view.
		/// </summary>
		private object sharedUnusedFakeModel = new object();

		public void AddParticle(ParticleDescription particleDescription)
		{
			if (!PlatformServicesView.Instance.GameServiceSettings.DisableNoncriticalParticles)
			{
				if (!this.isDestroyed)
				{
					// One pooled view is created per particle. Nothing spawns when noncritical
					// particles are disabled or after SoftDestroyChildren has run.
					for (int i = 0; i < particleDescription.NumberOfParticles; i++)
					{
						GameObject particleObject = ViewFactory.CreateFromPool<object, ParticleView>(this.sharedUnusedFakeModel, this.ParticlePrefab, ViewType.StandardParticle, base.transform);
						ParticleView particle = particleObject.GetComponent<ParticleView>();
						particle.Setup(particleDescription);
					}
				}
			}
		}

		public void SoftDestroyChildren()
		{
			this.isDestroyed = true;
			for (int i = 0; i < base.transform.childCount; i++)
			{
				Transform child = base.transform.GetChild(i);
				ParticleView particle = child.GetComponent<ParticleView>();
				if (particle != null)
				{
					particle.SoftDestroy();
					// Steps back so the child that shifts into slot i is visited next. The loop
					// relies on SoftDestroy detaching the child from this transform.
					i--;
				}
			}
			base.transform.SetParent(ViewFactory.ViewPoolRoot, false);
		}
	}
}
