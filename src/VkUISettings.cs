using System;
using UnityEngine;

/// <summary>
/// Where the invite-friends list goes and the prefabs it is built from.
/// </summary>
[Serializable]
public class VkUISettings {
    public GameObject content;
    public GameObject elementPrefrab;
    public GameObject continueBuildButtonPrefab;
}
