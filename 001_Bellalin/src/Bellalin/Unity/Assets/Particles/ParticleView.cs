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
	/// <summary>
	/// Pooled sprite particle. Setup resets all per-use state, and Update moves it each frame until
	/// its lifetime runs out.
	/// </summary>
	public class ParticleView : ViewBase<object>
	{
		public void Update()
		{
			bool isPaused = GameView.IsPaused;
			if (!isPaused)
			{
				bool flag = this.hasBeenSoftDestroyed;
				if (!flag)
				{
					// Nothing moves before Setup, or while a delayed start is pending.
					bool flag2 = !this.isSetup || this.isWaiting;
					if (!flag2)
					{
						Vector3 vector = base.transform.localPosition;
						// Position uses the velocity from before this frame's acceleration.
						// Acceleration is added once per frame, not scaled by deltaTime.
						vector += this.velocity * Time.deltaTime;
						this.velocity += this.acceleration;
						Vector3 vector2 = base.transform.localEulerAngles;
						// Euler angles are in degrees, so a torque of 96 turns about 603 degrees
						// per second.
						vector2 += 6.2831855f * this.torque * Time.deltaTime;
						base.transform.localPosition = vector;
						base.transform.eulerAngles = vector2;
						bool flag3 = this.damping > 0f;
						if (flag3)
						{
							// A damping of 0.0225 at 60 fps (deltaTime about 0.0167) multiplies
							// velocity by about 0.9625 each frame.
							this.velocity *= 1f - this.damping * Time.deltaTime * 100f;
							// Below a speed of about 0.316 (squared 0.1), the particle stops and
							// damping switches off for good. Acceleration still applies after
							// that.
							bool flag4 = this.velocity.sqrMagnitude < 0.1f;
							if (flag4)
							{
								this.velocity = Vector3.zero;
								this.damping = 0f;
							}
						}
						bool flag5 = this.opacityVelocity > 0f;
						if (flag5)
						{
							// Opacity is shown through scale, not sprite alpha. Setting the x/y
							// scale to the opacity replaces the random scale from Setup, and the
							// fade stops at 0.
							this.opacity = Mathf.Max(0f, this.opacity - this.opacityVelocity * Time.deltaTime);
							Vector3 localScale = new Vector3(this.opacity, this.opacity, 1f);
							base.transform.localScale = localScale;
							bool flag6 = this.opacity == 0f;
							if (flag6)
							{
								this.opacityVelocity = 0f;
							}
						}
						// Expiry does not end this frame's update, so the scaling below still runs
						// once.
						this.lifetime -= Time.deltaTime;
						bool flag7 = this.lifetime <= 0f;
						if (flag7)
						{
							this.isSetup = false;
							this.SoftDestroy();
						}
						bool flag8 = this.scaleRate > 0f;
						if (flag8)
						{
							Vector3 localScale2 = base.transform.localScale;
							bool flag9 = localScale2.sqrMagnitude > 0.1f;
							if (flag9)
							{
								localScale2.x = Mathf.Max(0f, localScale2.x - this.scaleRate * Time.deltaTime);
								localScale2.y = Mathf.Max(0f, localScale2.y - this.scaleRate * Time.deltaTime);
								base.transform.localScale = localScale2;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Guarded so base.SoftDestroy runs once per use. OnInitialize clears the flag.
		/// </summary>
		public override void SoftDestroy()
		{
			bool flag = this.hasBeenSoftDestroyed;
			if (!flag)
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
		/// Every field is reset here because views are reused from a pool.
		/// </summary>
		public void Setup(ParticleDescription description)
		{
			base.gameObject.SetActive(true);
			this.lifetime = description.Lifetime;
			this.spriteRenderer = base.gameObject.GetComponent<SpriteRenderer>();
			this.spriteRenderer.sprite = Atlases.Instance.StandardParticles[(int)description.ParticleName];
			// Only Glow draws on "AboveBoards". Every other shape uses "Default".
			int sortingLayerID = SortingLayer.NameToID("AboveBoards");
			bool flag = description.ParticleName != ParticleName.Glow;
			if (flag)
			{
				sortingLayerID = SortingLayer.NameToID("Default");
			}
			this.spriteRenderer.sortingLayerID = sortingLayerID;
			float num;
			this.velocity = this.GetVelocityFor(description, out num);
			this.acceleration = description.Acceleration.ToUnityVector();
			this.torque = new Vector3(0f, 0f, description.Torque);
			this.opacity = description.StartingOpacity;
			// A zero-length range means the fixed OpacityVelocity is used. Otherwise a value is
			// drawn from the range.
			this.opacityVelocity = ((description.OpacityVelocityRange.Length == 0f) ? description.OpacityVelocity : RandomHelper.RandomBetween(description.OpacityVelocityRange.X, description.OpacityVelocityRange.Y));
			float num2 = 1f;
			bool flag2 = description.ScaleWithVelocityFunction != null;
			if (flag2)
			{
				// num is the speed drawn from the theta path. It is 0 when there is no theta
				// range, so the function then receives 0.
				num2 = description.ScaleWithVelocityFunction(num);
			}
			else
			{
				num2 = RandomHelper.RandomBetween(description.ScaleRange.X, description.ScaleRange.Y);
			}
			base.transform.localScale = new Vector3(num2, num2, 1f);
			this.damping = description.Damping;
			base.transform.localPosition = Vector3.zero;
			bool coordinatesAreInLogicalSpace = description.CoordinatesAreInLogicalSpace;
			if (coordinatesAreInLogicalSpace)
			{
				base.transform.localPosition = this.GetPositionFor(description);
			}
			else
			{
				// World-space placement. A Z of 0 then forces the local z to 0 instead of the
				// world z.
				base.transform.position = this.GetPositionFor(description);
				bool flag4 = description.Z == 0f;
				if (flag4)
				{
					Vector3 localPosition = base.transform.localPosition;
					localPosition.z = 0f;
					base.transform.localPosition = localPosition;
				}
			}
			base.gameObject.SetActive(true);
			// Mask 255 tints ColorRGB by a random brightness from 0.5 to 1 at full alpha. Any
			// other mask picks a random colour from that mask.
			bool flag5 = description.RandomizedColorMask == 255;
			if (flag5)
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
			// A starting opacity below 1 replaces the random scale with the opacity.
			bool flag6 = description.StartingOpacity < 1f;
			if (flag6)
			{
				Vector3 localScale = new Vector3(description.StartingOpacity, description.StartingOpacity, 1f);
				base.transform.localScale = localScale;
			}
			// The wait is Delay plus a random share of CreateOverTime. With Delay 0 and
			// CreateOverTime 0.5, each particle starts within the first half second.
			bool flag7 = description.CreateOverTime > 0f || description.Delay > 0f;
			if (flag7)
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
			bool flag8 = description.ScaleRate > 0f;
			if (flag8)
			{
				this.scaleRate = description.ScaleRate;
			}
			this.isSetup = true;
		}

		private IEnumerator WaitToStart(float howLong)
		{
			Vector3 position = base.transform.localPosition;
			// Parked at (1000, 1000) while waiting so it is not seen at its start point. The saved
			// position is restored afterwards.
			base.transform.localPosition = new Vector3(1000f, 1000f);
			yield return new WaitForSeconds(howLong);
			base.transform.localPosition = position;
			bool flag = !base.IsDestroyed;
			if (flag)
			{
				base.gameObject.SetActive(true);
				// On start, the scale is set to the opacity, which replaces the random scale from
				// Setup.
				Vector3 localScale = new Vector3(this.opacity, this.opacity, 1f);
				base.transform.localScale = localScale;
				this.isWaiting = false;
			}
			yield break;
		}

		private Vector3 GetPositionFor(ParticleDescription description)
		{
			float x;
			float y;
			bool coordinatesAreInLogicalSpace = description.CoordinatesAreInLogicalSpace;
			if (coordinatesAreInLogicalSpace)
			{
				// Logical space scales the ranges by 0.6 and flips the vertical sign. A vertical
				// range of (2, 4) gives y between -1.2 and -2.4.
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

		private Vector3 GetVelocityFor(ParticleDescription description, out float velocityMagnitude)
		{
			bool flag = description.VelocityTheta.Length != 0f;
			Vector3 result;
			if (flag)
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

		private Vector3 GetVelocityWithTheta(ParticleDescription description, out float magnitude)
		{
			float f = RandomHelper.RandomBetween(description.VelocityTheta.X, description.VelocityTheta.Y);
			magnitude = RandomHelper.RandomBetween(description.VelocityMagnitude.X, description.VelocityMagnitude.Y);
			// Degrees to radians. A theta of 90 points straight up: (0, magnitude).
			float num = 3.1415927f * f / 180f;
			return new Vector3(Mathf.Cos(num), Mathf.Sin(num)) * magnitude;
		}

		private SpriteRenderer spriteRenderer;

		private bool isSetup;

		private float lifetime;

		private Vector3 velocity;

		private Vector3 acceleration;

		private Vector3 torque;

		private float opacity;

		private float opacityVelocity;

		private float damping;

		private bool isWaiting;

		private bool hasBeenSoftDestroyed;

		private float scaleRate;
	}
}
