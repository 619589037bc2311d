/*
 * Serializable record pairing a country code with an id string.
 */
using UnityEngine;

[System.Serializable]
public class WOEID
{
    public string countryCode;
    public string id;
}
