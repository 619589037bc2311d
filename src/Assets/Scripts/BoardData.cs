/*
 * Serializable wrapper around a TileProp list, which starts empty rather than null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BoardData
{
    public List<TileProp> listProp = new List<TileProp>();
}
