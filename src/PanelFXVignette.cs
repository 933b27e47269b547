/*
 * Serializable vignette settings: start time, intensity, duration, override flag and a flat-zero
 * default curve.
 */
using System;
using UnityEngine;

[Serializable]
public class PanelFXVignette
{
    public float startTime = 0.0f;
    public float intensity = 0.0f;
    public bool overrideOld = true;
    public float duration = 1.0f;
    public AnimationCurve cameraCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
}
