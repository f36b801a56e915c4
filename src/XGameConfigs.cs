using UnityEngine;

/// <summary>
/// The game's cars and matches, loaded once from Resources/GameConfigs.json.
/// </summary>
public class XGameConfigs
{
    /// <summary>
    /// JsonUtility fills public fields by name, so field names must match the JSON keys.
    /// </summary>
    public class Car
    {
        public string name;
        public int carRangeId;
    }

    public class Racer
    {
        public int carIndex;
        public string name;
    }

    public class Match
    {
        public string showSceneName;
        public Racer[] racers;
    }

    public class MatchLevel
    {
        public string name;
        public Match[] matches;
    }

    static XGameConfigs loaded;
    public Car[] cars;
    public MatchLevel[] matchLevels;

    public static XGameConfigs instance
    {
        get
        {
            // The file is parsed on first access only; later reads return the cached object.
            if (loaded == null)
            {
                loaded = JsonUtility.FromJson<XGameConfigs>(Resources.Load<TextAsset>("GameConfigs").text);
            }
            return loaded;
        }
    }
}
