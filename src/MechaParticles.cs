/*
 * Wraps the mecha's optional particle systems in Play and Stop calls that can safely be made every
 * frame. Each call first skips a system that is unassigned or destroyed. Play then skips a system
 * that is already playing, and Stop skips one that is already stopped, so repeated calls never
 * restart or re-stop an effect.
 */
using UnityEngine;

namespace Melretec.EKP;

public sealed class MechaParticles : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem aimFloatParticles;

	[SerializeField]
	private ParticleSystem dashParticles;

	[SerializeField]
	private ParticleSystem landParticles;

	[SerializeField]
	private ParticleSystem takeDamageParticles;

	[SerializeField]
	private ParticleSystem wallClimbParticles;

	[SerializeField]
	private ParticleSystem wallSlideParticles;

	public void PlayDash()
	{
		if (!dashParticles || dashParticles.isPlaying)
		{
			return;
		}
		dashParticles.Play();
	}

	public void RotateDash(float radAngle)
	{
		if (!dashParticles)
		{
			return;
		}
		// Sets the start rotation, in radians, for dash particles emitted from now on; particles
		// already alive keep their rotation.
		ParticleSystem.MainModule main = dashParticles.main;
		main.startRotation = radAngle;
	}

	public void PlayWallClimb()
	{
		if (!wallClimbParticles || wallClimbParticles.isPlaying)
		{
			return;
		}
		wallClimbParticles.Play();
	}

	public void StopWallClimb()
	{
		if (!wallClimbParticles || !wallClimbParticles.isPlaying)
		{
			return;
		}
		wallClimbParticles.Stop();
	}

	public void PlayWallSlide()
	{
		if (!wallSlideParticles || wallSlideParticles.isPlaying)
		{
			return;
		}
		wallSlideParticles.Play();
	}

	public void StopWallSlide()
	{
		if (!wallSlideParticles || !wallSlideParticles.isPlaying)
		{
			return;
		}
		wallSlideParticles.Stop();
	}

	public void PlayAimFloat()
	{
		if (!aimFloatParticles || aimFloatParticles.isPlaying)
		{
			return;
		}
		aimFloatParticles.Play();
	}

	public void StopAimFloat()
	{
		if (!aimFloatParticles || !aimFloatParticles.isPlaying)
		{
			return;
		}
		aimFloatParticles.Stop();
		// Unlike the other stops, this also removes particles already emitted, so the aim effect
		// vanishes at once.
		aimFloatParticles.Clear();
	}
}
