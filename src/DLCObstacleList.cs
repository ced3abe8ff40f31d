/*
 * Creatable asset that only holds a list of ObstacleScript references, edited in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
[CreateAssetMenu(fileName = "DLCObstacleList", menuName = "Obstacles/New DLC Obstacle List", order = 2)]
public class DLCObstacleList : ScriptableObject
{
    public List<ObstacleScript> obstacles = new List<ObstacleScript>();
}
