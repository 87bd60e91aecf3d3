using UnityEngine;

/// <summary>
/// This component generates the 2D map data using a certain algorithm. It uses an abstract cell representation
/// which is later used by the MapBuilder to turn it into actual Unity game objects.
/// 
/// The design of this pipeline is based on the strategy pattern (http://en.wikipedia.org/wiki/Strategy_pattern)
/// 
/// Sample algorithms:
/// -----------------------
/// 
/// - Wave Function Collapse - Problem: Rooms
/// - Cellular Automata
/// - Perlin noise
/// - Rooms and mazes
/// - Binary Space partitioning - http://www.roguebasin.com/index.php?title=Basic_BSP_Dungeon_generation
/// - Bitmap Brushes
/// - Cut from solid
/// </summary>
public abstract class MapGenerator
{
    /// <summary>
    /// Returns null when generation fails; GenerateGB retries until it gets a map. Implementations
    /// draw the level into texOut.
    /// </summary>
    public abstract Map Generate(int w, int h, Texture2D texOut);
}
