/*
 * Pairs a start chunk and an end chunk as one edge.
 */
using UnityEngine;

public struct Edge 
{
    public GameObject StartChunk;
    public GameObject EndChunk;
}
