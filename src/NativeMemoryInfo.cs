/*
 * Holds device memory figures that PlatformManager.GetNativeMemoryInfo fills from a JSON string.
 */
using UnityEngine;
using System;

[Serializable]
public class NativeMemoryInfo
{
    public int deviceRam { get; set;}
    public int usageMemory { get; set; }
    public bool lowMemory { get; set; }

}
