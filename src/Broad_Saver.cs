/*
 * Persisted board state: config id, countdown start time, emergency flag and saved tasks.
 */
using System;
using System.Collections.Generic;

public class Broad_Saver : SaveLocal
{
    public ulong broadConfigId;

    public DateTime regTime;

    public bool emerged;

    public List<Task_Saver> tasks = new List<Task_Saver>();
}
