/*
 * Moves a pooled UI particle with its own velocity and a constant pull, fades it out late in its
 * life and hands it back to the pool. Init must run on each reuse, since it resets the position,
 * velocity, timer and colour that Update changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BurstParticle : MonoBehaviour
{
	public Image image;
	private float gravityY;
	private float gravityX;
	private float dy;
	private float dx;
	private float fadeStartTime;
	private float lifetime;
	private float t;
	private float scale;
	public void Init(ParticleSettings settings)
	{
		this.dx = settings.dx;
		this.dy = settings.dy;
		this.gravityY = settings.gravityY;
		this.gravityX = settings.gravityX;
		this.scale = settings.scale;
		base.transform.localScale = new Vector3(this.scale, this.scale);
		this.fadeStartTime = settings.fadeStartTime;
		this.lifetime = settings.lifetime;
		this.t = 0f;
		(base.transform as RectTransform).anchoredPosition = Vector2.zero;
		this.SetColor(settings.color);
	}
	private void Update()
	{
		base.transform.Translate(this.dx * Time.deltaTime, this.dy * Time.deltaTime, 0f);
		// Gravity is subtracted from velocity, so a positive gravityY pulls the particle down over
		// time.
		this.dy -= this.gravityY * Time.deltaTime;
		this.dx -= this.gravityX * Time.deltaTime;
		this.t += Time.deltaTime;
		if (this.t >= this.fadeStartTime)
		{
			// Alpha falls linearly from 1 at fadeStartTime to 0 at lifetime; for example,
			// fadeStartTime 1, lifetime 3 and t 2 give 0.5.
			this.SetFade(1f - (this.t - this.fadeStartTime) / (this.lifetime - this.fadeStartTime));
		}
		if (this.t > this.lifetime)
		{
			// The particle goes back to the pool once t passes lifetime.
			IxnenexPoolManager.Return(base.gameObject);
		}
	}
	private void SetColor(Color color)
	{
		if (this.image != null)
		{
			this.image.color = color;
		}
	}
	private void SetFade(float fade)
	{
		if (this.image != null)
		{
			this.image.color = new Color(this.image.color.r, this.image.color.g, this.image.color.b, fade);
		}
	}
	public class ParticleSettings
	{
		public float dx;
		public float dy;
		public float gravityY;
		public float gravityX;
		public float fadeStartTime = 0f;
		public float lifetime;
		public float scale;
		public Color color = Color.white;
	}
}
