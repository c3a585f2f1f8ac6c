using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picture categories that a level draws its two sides from.
/// </summary>
public class CategoriesController : Singleton<CategoriesController> {
    /// <summary>
    /// Resources path that each category's resourceFolderName is appended to.
    /// </summary>
    public string rootPath;
    public Category[] categories;

    [Serializable]
    public class Category {
        public string name;
        public Texture2D icon;
        public string localizedNameID;
        public string resourceFolderName;
    }

    /// <summary>
    /// A random category whose name differs from excludedName, or null when there is none.
    /// </summary>
    public Category GetRandomCathegory (string excludedName) {
        List<Category> candidates = new List<Category> ();
        for (int i = 0; i < categories.Length; i++) {
            if (categories[i].name != excludedName) {
                candidates.Add (categories[i]);
            }
        }
        if (candidates.Count == 0) {
            return null;
        }
        return candidates[UnityEngine.Random.Range (0, candidates.Count)];
    }
}
