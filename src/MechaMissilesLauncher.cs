using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP;

/// <summary>
/// Collects visible targets while the missile button is held and fires one volley of four missiles
/// on release, using one ammo per volley.
/// </summary>
public class MechaMissilesLauncher : MonoBehaviour
{
	/// <summary>
	/// Fixed buffer for the non-allocating overlap query; only the first 12 colliders in range are
	/// ever considered.
	/// </summary>
	private Collider2D[] missilesTargetsColliders = new Collider2D[12];

	[SerializeField]
	private string missilePoolTag;

	[SerializeField]
	private MechaInput input;

	[SerializeField]
	private MechaController mechaController;

	[SerializeField]
	private LayerMask missilesTargetLayerMask;

	[SerializeField]
	private LayerMask missilesObstaclesLayerMask;

	[SerializeField]
	private Transform[] targetIndicators;

	private List<Transform> missilesTargets = new List<Transform>();

	private bool started;

	public int Ammo { get; private set; }

	public event System.Action OnUpdateAmmo;

	private void FixedUpdate()
	{
		UpdateMissiles();
	}

	/// <summary>
	/// Adds picked-up ammo, flashes the mecha cyan and notifies listeners so the display can
	/// refresh.
	/// </summary>
	public void Pickup(int ammo)
	{
		mechaController.NewVisual.BlinkColor = Color.cyan;
		mechaController.NewVisual.Blink(BlinkType.FadeOneShot, 0.5f, infinite: false);
		mechaController.AudioHandler.PlayLoadWeapon();
		Ammo += ammo;
		this.OnUpdateAmmo?.Invoke();
	}

	private void UpdateMissiles()
	{
		// With no ammo, holding or releasing the button does nothing, and no volley fires.
		if (Ammo == 0)
		{
			return;
		}
		if (input.HoldingMissiles)
		{
			// Marks that a hold began, so a release fires only after a real hold.
			started = true;
			// Scans a fixed 10-unit radius around the mecha for targets on the target layers.
			int num = Physics2D.OverlapCircleNonAlloc(base.transform.position, 10f, missilesTargetsColliders, missilesTargetLayerMask);
			if (num > 0)
			{
				for (int i = 0; i < num; i++)
				{
					Vector3 vector = missilesTargetsColliders[i].transform.position - base.transform.position;
					// A target counts as visible only if no obstacle lies on the straight line to
					// it.
					RaycastHit2D raycastHit2D = Physics2D.Raycast(base.transform.position, vector.normalized, vector.magnitude, missilesObstaclesLayerMask);
					// Targets are only ever added during a hold, never dropped, so one that leaves
					// range or sight stays locked until the list is cleared.
					if (!missilesTargets.Contains(missilesTargetsColliders[i].transform) && raycastHit2D.collider == null)
					{
						missilesTargets.Add(missilesTargetsColliders[i].transform);
					}
				}
				int count = missilesTargets.Count;
				for (int j = 0; j < targetIndicators.Length; j++)
				{
					// Indicators beyond the locked count, or over a destroyed target, are hidden.
					if (j < count && missilesTargets[j] != null)
					{
						targetIndicators[j].gameObject.SetActive(value: true);
						targetIndicators[j].position = missilesTargets[j].position;
					}
					else
					{
						targetIndicators[j].gameObject.SetActive(value: false);
					}
				}
			}
			else
			{
				// With nothing in range the whole lock list is discarded.
				missilesTargets.Clear();
				for (int k = 0; k < targetIndicators.Length; k++)
				{
					targetIndicators[k].gameObject.SetActive(value: false);
				}
			}
		}
		else
		{
			if (!started)
			{
				return;
			}
			for (int l = 0; l < targetIndicators.Length; l++)
			{
				targetIndicators[l].gameObject.SetActive(value: false);
			}
			// Release fires even with no locked targets; the missiles then fly without a target.
			ShootMissiles();
			started = false;
		}
	}

	/// <summary>
	/// Spends one ammo and hands a snapshot of the targets to the coroutine, since the shared list
	/// is cleared right after.
	/// </summary>
	private void ShootMissiles()
	{
		Ammo--;
		this.OnUpdateAmmo?.Invoke();
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < missilesTargets.Count; i++)
		{
			list.Add(missilesTargets[i]);
		}
		missilesTargets.Clear();
		mechaController.ShootMissiles();
		StartCoroutine(ShootMissilesEnumerator(list));
	}

	private System.Collections.IEnumerator ShootMissilesEnumerator(List<Transform> missilesTargets)
	{
		// Short delay before the missiles spawn.
		yield return new WaitForSeconds(0.15f);
		int count = missilesTargets.Count;
		int index = 0;
		Vector2 vector = new Vector2(-0.5f, 1f);
		for (int i = 0; i < 4; i++)
		{
			// Spreads the four launch directions from x = -0.5 to 0.55 in steps of 0.35, each with
			// up to 0.1 of random jitter, always pointing upward.
			vector.x = -0.5f + 0.35f * (float)i + Random.Range(-0.1f, 0.1f);
			GameObject gameObject = ObjectPoolerManager.Spawn(missilePoolTag, base.transform.position, Quaternion.identity);
			gameObject.transform.right = vector.normalized;
			Missile component = gameObject.GetComponent<Missile>();
			if (component != null)
			{
				Transform missileTarget = null;
				// Targets are assigned round-robin: with two targets the missiles go to 0, 1, 0,
				// 1; with none every missile gets a null target.
				if (count > 0)
				{
					missileTarget = missilesTargets[index];
					if (index < count - 1)
					{
						index++;
					}
					else
					{
						index = 0;
					}
				}
				component.Drop(vector.normalized * 8f, missileTarget);
			}
		}
	}
}
