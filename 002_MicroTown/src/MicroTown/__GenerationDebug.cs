/*
 * Editor gizmos that show the static terrain, temperature and humidity grids as colored spheres,
 * drawn only in play mode while the game is playing. Each grid is drawn only when its flag is on
 * and it is not null.
 */
using QuickCoord;
using UnityEngine;

namespace MicroTown
{
	public class __GenerationDebug : MonoBehaviour
	{
		public bool drawTerrain = true;
		public bool drawTemperature = true;
		public bool drawHumidity = true;
		public static float[,] lastTerrain;
		public static float[,] lastTemperature;
		public static float[,] lastHumidity;
		
		private void OnDrawGizmos()
		{
			if (!Application.isPlaying) return;
			if (!Game.Instance.Playing) return;
			// The world width serves as both grid dimensions, so each array must be at least width
			// by width.
			int w = WorldManager.Instance.World.Width;
			
			if (drawTerrain && lastTerrain != null)
			{
				for (int x = 0; x < w; x++)
				{
					for (int y = 0; y < w; y++)
					{
						// Only tiles within width/2 of the center are drawn; for width 20 that
						// means within 10 of tile (10,10).
						if(TileCoord.TileDistanceTo(x, y, w / 2, w / 2) > w / 2) continue;
						Vector3 p = WorldObject.CoordToPosition((float)x, (float)y, 0f);
						Gizmos.color = new Color(lastTerrain[x,y], 0f, 0f, 1f);
						Gizmos.DrawSphere(p, 6.4f);
					}
				}
			}
			if (drawTemperature && lastTemperature != null)
			{
				for (int x = 0; x < w; x++)
				{
					for (int y = 0; y < w; y++)
					{
						if(TileCoord.TileDistanceTo(x, y, w / 2, w / 2) > w / 2) continue;
						Vector3 p = WorldObject.CoordToPosition((float)x, (float)y, 0f);
						// Temperature and humidity both use the green channel at the same
						// positions, so with both enabled the humidity spheres are drawn last.
						Gizmos.color = new Color(0f, lastTemperature[x,y], 0f, 1f);
						Gizmos.DrawSphere(p, 6.4f);
					}
				}
			}
			if (drawHumidity && lastHumidity != null)
			{
				for (int x = 0; x < w; x++)
				{
					for (int y = 0; y < w; y++)
					{
						if(TileCoord.TileDistanceTo(x, y, w / 2, w / 2) > w / 2) continue;
						Vector3 p = WorldObject.CoordToPosition((float)x, (float)y, 0f);
						Gizmos.color = new Color(0f, lastHumidity[x,y], 0f, 1f);
						Gizmos.DrawSphere(p, 6.4f);
					}
				}
			}
		}
	}
}
