using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The race: starts it, ranks the racers by progress and brings hidden obstacle cars back.
/// </summary>
public class RaceScene : MonoBehaviour
{
    public static RaceScene instance;
    public XCarController playerCarEngine;
    public XCar[] rivalCars;
    public XCar[] obstacleCars;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // An obstacle car hides itself after a hit; it is respawned to wait at its spawn again.
        foreach (XCar car in obstacleCars)
        {
            if (!car.gameObject.activeSelf)
            {
                car.resetObstacleCar(true);
            }
        }
    }

    public void StartRacing()
    {
        GameUI.isReady = true;
        foreach (XCarController racer in racers())
        {
            racer.readyGo();
        }
    }

    IEnumerable<XCarController> racers()
    {
        return new[] { playerCarEngine }.Concat(rivalCars.Select(c => c.getCarEngine()));
    }

    /// <summary>
    /// The player and the rivals, leader first: most path nodes passed, then nearest its next node.
    /// </summary>
    public XCarController[] getAllRankedRacers()
    {
        Transform[] nodes = XRoadSystem.instance.pathNodes;
        return racers().OrderByDescending(c => c.detectedPoints)
            .ThenBy(c => (nodes[c.curTargetIdx].position - c.trans.position).sqrMagnitude).ToArray();
    }
}
