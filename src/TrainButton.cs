/*
 * Each time the object is enabled, shows the player's current train logo on its Image.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TrainButton : MonoBehaviour
{
	[Inject]
	private PlayerData _player;

	private void OnEnable()
	{
		var image = GetComponent<Image>();
		image.sprite = _player.GetCurrentTrain().Logo;
	}
}
