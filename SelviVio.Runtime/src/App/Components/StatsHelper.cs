/*
 * Rewrites a text every frame with Photon's player counts: all players, players in rooms, and
 * players on the master server, shown as not in rooms.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Components
{
	public class StatsHelper : MonoBehaviour
	{
		private const string TextFormat = "Stats: Players: {0}\nPlayers in Rooms: {1}\nPlayers not in Rooms: {2}\n";

		[SerializeField]
		private Text _textStats;

		private void Update()
		{
			var numPlayers = PhotonNetwork.CountOfPlayers;
			var numPlayersInRooms = PhotonNetwork.CountOfPlayersInRooms;
			var numPlayersNotInRooms = PhotonNetwork.CountOfPlayersOnMaster;

			_textStats.text = string.Format(TextFormat, numPlayers, numPlayersInRooms, numPlayersNotInRooms);
		}
	}
}
