/*
 * Lets the mecha lock onto nearby targets while the missile input is held, then fire a volley when
 * it is released. FixedUpdate runs UpdateMissiles each physics step. While the input is held it
 * gathers visible targets into missilesTargets and moves the indicators onto them. On release
 * ShootMissiles spends one ammo, copies and clears the targets, and starts a coroutine that spawns
 * four pooled missiles. Pickup adds ammo, and both Pickup and ShootMissiles raise OnUpdateAmmo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP;

public class MechaMissilesLauncher : MonoBehaviour
{
	/// <summary>
	/// Reused buffer for OverlapCircleNonAlloc, so at most 12 colliders are reported per step and
	/// any others in range are ignored.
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

	/// <summary>
	/// Targets locked during the current hold; they persist across steps, and the Contains check
	/// keeps each one listed once.
	/// </summary>
	private List<Transform> missilesTargets = new List<Transform>();

	/// <summary>
	/// Set once a hold begins with ammo, so a release fires once per hold and steps with no hold
	/// and no prior press do nothing.
	/// </summary>
	private bool started;

	public int Ammo { get; private set; }

	public event System.Action OnUpdateAmmo;

	private void FixedUpdate()
	{
		UpdateMissiles();
	}

	/// <summary>
	/// Flashes the mecha cyan, plays the reload sound and adds the given amount to Ammo, with no
	/// upper cap.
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
		// With no ammo, neither targeting nor firing runs.
		if (Ammo == 0)
		{
			return;
		}
		if (input.HoldingMissiles)
		{
			started = true;
			// Searches a 10-unit radius around the launcher.
			int colliderCount = Physics2D.OverlapCircleNonAlloc(transform.position, 10f, missilesTargetsColliders, missilesTargetLayerMask);
			if (colliderCount > 0)
			{
				for (int i = 0; i < colliderCount; i++)
				{
					Vector3 toTarget = missilesTargetsColliders[i].transform.position - transform.position;
					// A target is locked only if no obstacle-layer collider lies on the straight
					// line to it.
					RaycastHit2D obstacleHit = Physics2D.Raycast(transform.position, toTarget.normalized, toTarget.magnitude, missilesObstaclesLayerMask);
					if (!missilesTargets.Contains(missilesTargetsColliders[i].transform) && obstacleHit.collider == null)
					{
						missilesTargets.Add(missilesTargetsColliders[i].transform);
					}
				}
				int count = missilesTargets.Count;
				// Indicator i follows target i; any indicator past the locked count, or whose
				// target was destroyed, is hidden. With 3 targets and 5 indicators, indicators 3
				// and 4 are off.
				for (int i = 0; i < targetIndicators.Length; i++)
				{
					if (i < count && missilesTargets[i] != null)
					{
						targetIndicators[i].gameObject.SetActive(true);
						targetIndicators[i].position = missilesTargets[i].position;
					}
					else
					{
						targetIndicators[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				// With nothing in range the lock list is emptied, so targets must be acquired
				// again.
				missilesTargets.Clear();
				for (int i = 0; i < targetIndicators.Length; i++)
				{
					targetIndicators[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			if (!started)
			{
				return;
			}
			for (int i = 0; i < targetIndicators.Length; i++)
			{
				targetIndicators[i].gameObject.SetActive(false);
			}
			ShootMissiles();
			started = false;
		}
	}

	private void ShootMissiles()
	{
		Ammo--;
		this.OnUpdateAmmo?.Invoke();
		// The copy gives the coroutine its own list, so the next hold can clear and refill
		// missilesTargets while missiles are still spawning.
		List<Transform> targetsSnapshot = new List<Transform>();
		for (int i = 0; i < missilesTargets.Count; i++)
		{
			targetsSnapshot.Add(missilesTargets[i]);
		}
		missilesTargets.Clear();
		mechaController.ShootMissiles();
		StartCoroutine(ShootMissilesEnumerator(targetsSnapshot));
	}

	private System.Collections.IEnumerator ShootMissilesEnumerator(List<Transform> missilesTargets)
	{
		// Missiles leave 0.15 seconds after mechaController.ShootMissiles is called.
		yield return new WaitForSeconds(0.15f);
		int count = missilesTargets.Count;
		int index = 0;
		Vector2 launchDirection = new Vector2(-0.5f, 1f);
		for (int i = 0; i < 4; i++)
		{
			// Spreads the four missiles across x = -0.5, -0.15, 0.2 and 0.55, each jittered by up
			// to 0.1, with y fixed at 1. Each direction is then normalized, so every missile gets
			// speed 8.
			launchDirection.x = -0.5f + 0.35f * i + Random.Range(-0.1f, 0.1f);
			GameObject missileObject = ObjectPoolerManager.Spawn(missilePoolTag, transform.position, Quaternion.identity);
			missileObject.transform.right = launchDirection.normalized;
			Missile missile = missileObject.GetComponent<Missile>();
			if (missile != null)
			{
				Transform missileTarget = null;
				// Targets are dealt round-robin: with 3 locked targets the four missiles get
				// targets 0, 1, 2, 0. With none locked, every missile gets a null target.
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
				missile.Drop(launchDirection.normalized * 8f, missileTarget);
			}
		}
	}
}
