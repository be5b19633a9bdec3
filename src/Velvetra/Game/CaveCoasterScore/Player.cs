/*
 * Static holders for stage data and jewel state shared across the game; MoveAndDestroy adds
 * collected gems to LoadedData.Gems.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Velvetra.Game.CaveCoasterScore
{
	public class Player
	{
		public static StageData Data { get; set; }
		public static StageData LoadedData { get; set; }
		public static Dictionary<JewelsTypes, int> JewelsStatus { get; set; }
		public static JewelsTypes CurrentJewel { get; set; }
		public static bool JewelsOver { get; set; }
	}
}
