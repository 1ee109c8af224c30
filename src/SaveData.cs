/*
 * Holds named int, float and string values in three dictionaries, each starting empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;
using UnityEngine.Events;

[Serializable]
public class SaveData
{
    public Dictionary<string, int> SavedInt = new Dictionary<string, int>();

    public Dictionary<string, float> SavedFloat = new Dictionary<string, float>();

    public Dictionary<string, string> SavedString = new Dictionary<string, string>();
}
