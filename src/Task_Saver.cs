/*
 * Persisted task: config id, start time, emergency flag and fixed-drop item keys.
 */
using System;
using System.Collections.Generic;

public class Task_Saver : SaveLocal
{
    public ulong taskId;

    public DateTime regTime;

    public bool emerg;

    public List<string> itemFixDropList = new List<string>();
}
