using UnityEngine;

/// <summary>
/// One fish; its item in the ItemDB has the same id.
/// </summary>
[System.Serializable]
public class FishDescription
{
    public string id;

    [PreviewSprite]
    public Sprite sprite;

    public FishingProcess.FishConfig minigameConf = new FishingProcess.FishConfig();
}

[CreateAssetMenu(fileName = "FishDB", menuName = "ScriptableObjects/FishDB")]
public class FishDB : ScriptableObject
{
    public FishDescription[] fishes;

    /// <summary>
    /// Returns null for unknown ids.
    /// </summary>
    public FishDescription FishById(string id)
    {
        foreach (var fish in fishes)
        {
            if (fish.id == id)
            {
                return fish;
            }
        }
        return null;
    }
}
