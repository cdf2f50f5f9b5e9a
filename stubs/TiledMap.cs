// Stand-in for Tiled2Unity's TiledMap and TmxObject. The importer fills a TiledMap from the map
// attributes of the level file; ReadMapAttributes does that here.
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Tiled2Unity
{
    public class TiledMap : MonoBehaviour
    {
        public enum MapOrientation
        {
            Orthogonal,
            Isometric,
            Staggered,
            Hexagonal
        }

        public enum StaggerIndexEnum
        {
            StaggerOdd,
            StaggerEven
        }

        public MapOrientation Orientation;
        public StaggerIndexEnum StaggerIndex;
        public int TileWidth;
        public int TileHeight;
        public int NumTilesWide;
        public int NumTilesHigh;

        public void ReadMapAttributes(string levelXml)
        {
            XElement map = XElement.Parse(levelXml);
            Orientation = (MapOrientation)Enum.Parse(typeof(MapOrientation), (string)map.Attribute("orientation"), true);
            StaggerIndex = (string)map.Attribute("staggerindex") == "even" ? StaggerIndexEnum.StaggerEven : StaggerIndexEnum.StaggerOdd;
            TileWidth = (int)map.Attribute("tilewidth");
            TileHeight = (int)map.Attribute("tileheight");
            NumTilesWide = (int)map.Attribute("width");
            NumTilesHigh = (int)map.Attribute("height");
        }
    }

    /// <summary>
    /// The base of the object markers the importer adds for Tiled objects.
    /// </summary>
    public class TmxObject : MonoBehaviour
    {
    }
}
