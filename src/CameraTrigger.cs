/*
 * Registers a virtual camera with CameraManager in Start and unregisters it before a game scene
 * loads. When a collider with the configured tag enters its 2D trigger, it raises that camera to
 * top priority.
 */
using Cinemachine;
using UnityEngine;

namespace Melretec.EKP
{
	public sealed class CameraTrigger : MonoBehaviour
	{
		[Tag, SerializeField] private string tagToCompare = "Player";
		[SerializeField] private CinemachineVirtualCamera virtualCamera;

		/// <summary>
		/// This pairing removes the handler from SceneManager's static event once the component is
		/// destroyed.
		/// </summary>
		private void Awake() => SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
		private void OnDestroy() => SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;

		private void Start() => CameraManager.Instance.RegisterVirtualCamera(virtualCamera);
		/// <summary>
		/// Unregistration is tied to the scene-load event, not to OnDestroy.
		/// </summary>
		private void OnBeforeLoadGameScene() => CameraManager.Instance.UnregisterVirtualCamera(virtualCamera);
		
		private void OnTriggerEnter2D(Collider2D other)
		{
			if (!other.CompareTag(tagToCompare)) return;
			CameraManager.Instance.SetPriorityTop(virtualCamera);
		}
	}
}
