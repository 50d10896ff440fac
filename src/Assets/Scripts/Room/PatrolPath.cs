/*
 * Keeps a static registry of the scene's patrol areas and gives characters helpers for choosing a
 * path and a random point within it. Each path registers itself in Start and may add a random
 * point in its area to SceneData's stored positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolPath : MonoBehaviour
{
    public static List<PatrolPath> patrolPaths = new List<PatrolPath>();
    public static SceneData sceneManager;
    public PatrolPath[] pathsLinked;
    public Item.ItemIndex room;
    public bool pathOther;
    private void Awake()
    {
        if (sceneManager == null)
        {
            sceneManager = FindAnyObjectByType<SceneData>();
        }
        // Empties the shared static list left over from the previous scene before this scene's
        // paths register in Start.
        if (patrolPaths.Count > 0)
        {
            patrolPaths.Clear();
        }
    }
    private void Start()
    {
        patrolPaths.Add(this);

        // Adds at most 8 stored positions, only for unlocked rooms, and each path has a 1 in 4
        // chance.
        if (sceneManager && sceneManager.positionsStored.Count < 8 
            && sceneManager.roomsLocked[room].locked == false
            && Random.Range(0, 4) == 0)
        {
            sceneManager.positionsStored.Add(PathPositionRandom(this));
        }
    }
    /// <summary>
    /// Scans every path linearly and replaces the character's destinations with the nearest one.
    /// The list must hold at least one path.
    /// </summary>
    public static void FindClosest(Person character)
    {
        GameManager.instance.timeBreak = 0;
        PatrolPath path1 = patrolPaths[0];
        float distance1 = (character.transform.position - path1.transform.position).magnitude;
        for (int i = 1; i < patrolPaths.Count; i++)
        {
            float distance2 = (character.transform.position - patrolPaths[i].transform.position).magnitude;
            if (distance2 < distance1)
            {
                path1 = patrolPaths[i];
                distance1 = distance2;
            }
        }
        character.patrolPathsDestination.Clear();
        character.patrolPathsDestination.Add(path1);
    }
    public static void InsertCheck(int index, PatrolPath path, Person character)
    {
        character.patrolPathsDestination.Insert(index, path);
        // Keeps only the first three destinations after the insert.
        while (character.patrolPathsDestination.Count > 3)
        {
            character.patrolPathsDestination.RemoveAt(3);
        }
    }
    public static Vector3 PathPositionRandom(PatrolPath path)
    {
        // The path's x and y scale give the area's width and depth along its right and up axes. A
        // scale x of 4 allows an offset of ±2.
        float posX = path.transform.localScale.x / 2;
        float posZ = path.transform.localScale.y / 2;
        posX = Random.Range(-posX, posX);
        posZ = Random.Range(-posZ, posZ);
        return path.transform.position + (path.transform.right * posX) + (path.transform.up * posZ);
    }
}
