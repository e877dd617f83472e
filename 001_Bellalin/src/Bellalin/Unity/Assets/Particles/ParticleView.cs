/*
 * Animates one pooled sprite particle from a ParticleDescription. Setup draws the random starting
 * values (velocity, scale, position, colour and start delay) and enables the per-frame simulation.
 * Update then runs that simulation until the lifetime runs out and the view is soft-destroyed. A
 * staggered start is handled by the WaitToStart coroutine, which parks the sprite off-screen and
 * holds Update back through isWaiting. Opacity is shown by shrinking the x and y scale, not by
 * changing the colour alpha.
 */
using System.Collections;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Particles;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Games;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Bellalin.Unity.Assets.Particles
{
	public class ParticleView : ViewBase<object>
	{
		public void Update()
		{
			if (!GameView.IsPaused)
			{
				if (!this.hasBeenSoftDestroyed)
				{
					if (this.isSetup && !this.isWaiting)
					{
						Vector3 position = base.transform.localPosition;
						// Position moves by velocity per second, but acceleration is added to
						// velocity once per frame without Time.deltaTime.
						position += this.velocity * Time.deltaTime;
						this.velocity += this.acceleration;
						Vector3 angles = base.transform.localEulerAngles;
						// Spin adds the torque times 2π per second to the Euler angles.
						angles += 6.2831855f * this.torque * Time.deltaTime;
						base.transform.localPosition = position;
						base.transform.eulerAngles = angles;
						if (this.damping > 0f)
						{
							// Damping removes a per-second share of the velocity. At damping
							// 0.0225 and 60 fps, velocity is multiplied each frame by 1 - 0.0225 ×
							// (1/60) × 100 = 0.9625. Below a speed of about 0.32 (0.1 squared
							// magnitude) the particle is stopped and damping is switched off,
							// after which acceleration alone drives it.
							this.velocity *= 1f - this.damping * Time.deltaTime * 100f;
							if (this.velocity.sqrMagnitude < 0.1f)
							{
								this.velocity = Vector3.zero;
								this.damping = 0f;
							}
						}
						if (this.opacityVelocity > 0f)
						{
							// Opacity is clamped at 0 and applied as x and y scale. Once it
							// reaches 0, the fade stops.
							this.opacity = Mathf.Max(0f, this.opacity - this.opacityVelocity * Time.deltaTime);
							Vector3 localScale = new Vector3(this.opacity, this.opacity, 1f);
							base.transform.localScale = localScale;
							if (this.opacity == 0f)
							{
								this.opacityVelocity = 0f;
							}
						}
						this.lifetime -= Time.deltaTime;
						if (this.lifetime <= 0f)
						{
							// Clearing isSetup keeps a recycled view idle until Setup runs again.
							this.isSetup = false;
							this.SoftDestroy();
						}
						if (this.scaleRate > 0f)
						{
							Vector3 scale = base.transform.localScale;
							if (scale.sqrMagnitude > 0.1f)
							{
								scale.x = Mathf.Max(0f, scale.x - this.scaleRate * Time.deltaTime);
								scale.y = Mathf.Max(0f, scale.y - this.scaleRate * Time.deltaTime);
								base.transform.localScale = scale;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps the same view from being handed back to the base more than once. OnInitialize
		/// clears the flag again.
		/// </summary>
		public override void SoftDestroy()
		{
			if (!this.hasBeenSoftDestroyed)
			{
				base.SoftDestroy();
				this.hasBeenSoftDestroyed = true;
			}
		}

		protected override void OnInitialize()
		{
			this.hasBeenSoftDestroyed = false;
		}

		/// <summary>
		/// Every field that Update reads is reassigned here, including scaleRate, so values from a
		/// pooled view's previous use do not carry over.
		/// </summary>
		public void Setup(ParticleDescription description)
		{
			base.gameObject.SetActive(true);
			this.lifetime = description.Lifetime;
			this.spriteRenderer = base.gameObject.GetComponent<SpriteRenderer>();
			// The ParticleName's numeric value is the index into the particle atlas.
			this.spriteRenderer.sprite = Atlases.Instance.StandardParticles[(int)description.ParticleName];
			int sortingLayerID = SortingLayer.NameToID("AboveBoards");
			// Only Glow particles draw on the AboveBoards layer; every other name uses Default.
			if (description.ParticleName != ParticleName.Glow)
			{
				sortingLayerID = SortingLayer.NameToID("Default");
			}
			this.spriteRenderer.sortingLayerID = sortingLayerID;
			float speed;
			this.velocity = this.GetVelocityFor(description, out speed);
			this.acceleration = description.Acceleration.ToUnityVector();
			this.torque = new Vector3(0f, 0f, description.Torque);
			this.opacity = description.StartingOpacity;
			// A zero-length range means a fixed fade rate; otherwise a rate is drawn from the
			// range.
			this.opacityVelocity = ((description.OpacityVelocityRange.Length == 0f) ? description.OpacityVelocity : RandomHelper.RandomBetween(description.OpacityVelocityRange.X, description.OpacityVelocityRange.Y));
			float scale = 1f;
			if (description.ScaleWithVelocityFunction != null)
			{
				// speed is the magnitude drawn from the theta path. It is 0 when there is no theta
				// range, so the function then receives 0.
				scale = description.ScaleWithVelocityFunction(speed);
			}
			else
			{
				scale = RandomHelper.RandomBetween(description.ScaleRange.X, description.ScaleRange.Y);
			}
			base.transform.localScale = new Vector3(scale, scale, 1f);
			this.damping = description.Damping;
			base.transform.localPosition = Vector3.zero;
			// Logical-space coordinates are set relative to the parent. Otherwise the point is a
			// world position, and a description Z of 0 then forces the local z to 0 so the
			// particle sits at its parent's depth.
			if (description.CoordinatesAreInLogicalSpace)
			{
				base.transform.localPosition = this.GetPositionFor(description);
			}
			else
			{
				base.transform.position = this.GetPositionFor(description);
				if (description.Z == 0f)
				{
					Vector3 localPosition = base.transform.localPosition;
					localPosition.z = 0f;
					base.transform.localPosition = localPosition;
				}
			}
			base.gameObject.SetActive(true);
			// A mask of 255 means use ColorRGB, dimmed by a random factor of 0.5 to 1, with full
			// alpha. Any other mask asks ColorFactory for a random colour.
			if (description.RandomizedColorMask == 255)
			{
				float t = RandomHelper.RandomBetween(0.5f, 1f);
				Color color = new Color(description.ColorRGB.X, description.ColorRGB.Y, description.ColorRGB.Z) * t;
				color.a = 1f;
				this.spriteRenderer.color = color;
			}
			else
			{
				this.spriteRenderer.color = ColorFactory.GetRandomColor(description.RandomizedColorMask);
			}
			// A starting opacity below 1 replaces the scale chosen above, because opacity is
			// expressed as scale.
			if (description.StartingOpacity < 1f)
			{
				Vector3 localScale = new Vector3(description.StartingOpacity, description.StartingOpacity, 1f);
				base.transform.localScale = localScale;
			}
			// The start time is Delay plus a random share of CreateOverTime. With Delay 0 and
			// CreateOverTime 0.125, each particle waits 0 to 0.125 s, which staggers a burst.
			if (description.CreateOverTime > 0f || description.Delay > 0f)
			{
				this.isWaiting = true;
				float howLong = description.Delay + RandomHelper.SharedRandom.RandomBetween(0f, description.CreateOverTime);
				base.StartCoroutine(this.WaitToStart(howLong));
			}
			else
			{
				this.isWaiting = false;
			}
			this.scaleRate = 0f;
			if (description.ScaleRate > 0f)
			{
				this.scaleRate = description.ScaleRate;
			}
			this.isSetup = true;
		}

		/// <summary>
		/// Hides the particle at (1000, 1000) while it waits, then restores its position. If the
		/// view was destroyed in the meantime, isWaiting stays set and Update keeps skipping it.
		/// </summary>
		private IEnumerator WaitToStart(float howLong)
		{
			Vector3 position = base.transform.localPosition;
			base.transform.localPosition = new Vector3(1000f, 1000f);
			yield return new WaitForSeconds(howLong);
			base.transform.localPosition = position;
			if (!base.IsDestroyed)
			{
				base.gameObject.SetActive(true);
				// Scale comes from the current opacity, which has not faded yet because Update
				// skipped the waiting particle.
				Vector3 localScale = new Vector3(this.opacity, this.opacity, 1f);
				base.transform.localScale = localScale;
				this.isWaiting = false;
			}
			yield break;
		}

		/// <summary>
		/// In logical space both ranges are scaled by 0.6 and the vertical one is negated. A
		/// horizontal range of -10 to 10 becomes -6 to 6, and a vertical range of 2 to 4 becomes
		/// -1.2 to -2.4.
		/// </summary>
		private Vector3 GetPositionFor(ParticleDescription description)
		{
			float x;
			float y;
			if (description.CoordinatesAreInLogicalSpace)
			{
				x = RandomHelper.RandomBetween(description.HorizontalPositionRange.X * 0.6f, description.HorizontalPositionRange.Y * 0.6f);
				y = RandomHelper.RandomBetween(-description.VerticalPositionRange.X * 0.6f, -description.VerticalPositionRange.Y * 0.6f);
			}
			else
			{
				x = RandomHelper.RandomBetween(description.HorizontalPositionRange.X, description.HorizontalPositionRange.Y);
				y = RandomHelper.RandomBetween(description.VerticalPositionRange.X, description.VerticalPositionRange.Y);
			}
			return new Vector3(x, y, description.Z);
		}

		/// <summary>
		/// A theta range with non-zero Length selects a polar velocity and reports its magnitude.
		/// Otherwise x and y are drawn separately and the reported magnitude is 0.
		/// </summary>
		private Vector3 GetVelocityFor(ParticleDescription description, out float velocityMagnitude)
		{
			Vector3 result;
			if (description.VelocityTheta.Length != 0f)
			{
				result = this.GetVelocityWithTheta(description, out velocityMagnitude);
			}
			else
			{
				velocityMagnitude = 0f;
				float x = RandomHelper.RandomBetween(description.HorizontalVelocityRange.X, description.HorizontalVelocityRange.Y);
				float y = RandomHelper.RandomBetween(description.VerticalVelocityRange.X, description.VerticalVelocityRange.Y);
				result = new Vector3(x, y, 0f);
			}
			return result;
		}

		/// <summary>
		/// Theta is in degrees. For theta 60 and magnitude 20, the angle is about 1.047 radians and
		/// the velocity is (10, 17.32, 0).
		/// </summary>
		private Vector3 GetVelocityWithTheta(ParticleDescription description, out float magnitude)
		{
			float theta = RandomHelper.RandomBetween(description.VelocityTheta.X, description.VelocityTheta.Y);
			magnitude = RandomHelper.RandomBetween(description.VelocityMagnitude.X, description.VelocityMagnitude.Y);
			float radians = 3.1415927f * theta / 180f;
			return new Vector3(Mathf.Cos(radians), Mathf.Sin(radians)) * magnitude;
		}

		private SpriteRenderer spriteRenderer;

		private bool isSetup;

		/// <summary>
		/// Seconds left before soft destruction, counted down only while the particle is neither
		/// waiting nor paused.
		/// </summary>
		private float lifetime;

		private Vector3 velocity;

		private Vector3 acceleration;

		private Vector3 torque;

		private float opacity;

		private float opacityVelocity;

		private float damping;

		/// <summary>
		/// True while WaitToStart holds the particle back. During that time Update skips all motion
		/// and the lifetime countdown.
		/// </summary>
		private bool isWaiting;

		private bool hasBeenSoftDestroyed;

		private float scaleRate;
	}
}
