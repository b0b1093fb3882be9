/*
 * Mirrors the mecha's currently shown torso onto one extra sprite renderer and tints it. While
 * isActive, each LateUpdate copies sprite and position from the first active of four torso
 * references, in order. It then tints the copy between the base class colorA and colorB by
 * deltaLerp.
 */
using UnityEngine;

namespace Melretec.EKP
{
	public class MechaDamageHandler : EntityDamageHandler
	{
		[SerializeField] private SpriteRenderer torsoSpriteRenderer;
		
		[SerializeField] private SpriteRenderer spriteRendererTorso1Reference;
		[SerializeField] private SpriteRenderer spriteRendererTorso2Reference;
		[SerializeField] private SpriteRenderer spriteRendererTorso3Reference;
		[SerializeField] private SpriteRenderer spriteRendererTorso4Reference;

		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (!isActive)
				return;
			
			// Checked in order, so if several references are active the first wins. With none
			// active, the sprite is cleared and no tint is applied.
			if (spriteRendererTorso1Reference.gameObject.activeSelf)
			{
				torsoSpriteRenderer.sprite = spriteRendererTorso1Reference.sprite;
				torsoSpriteRenderer.transform.position = spriteRendererTorso1Reference.transform.position;
			}
			else if (spriteRendererTorso2Reference.gameObject.activeSelf)
			{
				torsoSpriteRenderer.sprite = spriteRendererTorso2Reference.sprite;
				torsoSpriteRenderer.transform.position = spriteRendererTorso2Reference.transform.position;
			}

			else if (spriteRendererTorso3Reference.gameObject.activeSelf)
			{
				torsoSpriteRenderer.sprite = spriteRendererTorso3Reference.sprite;
				torsoSpriteRenderer.transform.position = spriteRendererTorso3Reference.transform.position;
			}
			else if (spriteRendererTorso4Reference.gameObject.activeSelf)
			{
				torsoSpriteRenderer.sprite = spriteRendererTorso4Reference.sprite;
				torsoSpriteRenderer.transform.position = spriteRendererTorso4Reference.transform.position;
			}
			else
			{
				torsoSpriteRenderer.sprite = null;
			}

			if (torsoSpriteRenderer.sprite != null)
			{
				torsoSpriteRenderer.color = Color.Lerp(colorA, colorB, deltaLerp);
			}
		}

		/// <summary>
		/// Clears both renderers' color and sprite after the base deactivation.
		/// </summary>
		protected override void Deactivate()
		{
			base.Deactivate();

			spriteRenderer.color = Color.clear;
			torsoSpriteRenderer.color = Color.clear;

			torsoSpriteRenderer.sprite = null;
			spriteRenderer.sprite = null;
		}
	}
}
