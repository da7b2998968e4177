/*
 * Plain serializable data record: four public fields and no methods.
 */
using System;

[Serializable]
public class Tick
{
    public int id;
    public string t;
    public int j;
    public string m;
}
