using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapUtils
{

    /// <summary>
    /// Create a graph given a set of tiles
    /// </summary>
    /// <param name="Tiles"></param>
    /// <returns></returns>
    public static Graphs.Graph CreateGraph(Tile[] Tiles) 
    {
        string[] tileNames = new string[Tiles.Length];

        //Store the pairs to make edges
        List<Tuple<string, string, EdgeType>> mapPairs = new List<Tuple<string, string, EdgeType>>();

        // Adds one directed pair per neighbour of each tile, so a link listed by both tiles yields
        // two pairs.
        for (int i = 0; i < Tiles.Length; i++)
        {
            //set the tileName
            tileNames[i] = Tiles[i].name;
            TileNeighbour[] neighbours=Tiles[i].GetNeighbours();
            

            // AddRange runs the Select at once, so the lambda reads the current i.
            mapPairs.AddRange(neighbours.Select(t => new Tuple<string,string,EdgeType>(Tiles[i].name, t.GetName(), t.edgeType)));
        }
        //make the set of nodes
        return new Graphs.Graph(tileNames, mapPairs.ToArray());
    }

}
