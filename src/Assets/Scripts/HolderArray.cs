/*
 * Serializable wrapper around a HolderBehaviour list, which starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HolderArray
{
    public List<HolderBehaviour> list = new List<HolderBehaviour>();
}
