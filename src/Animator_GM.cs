/*
 * Three parameterless void delegate types for animator enter, exit and update hooks.
 */
using UnityEngine;

public delegate void AnimatorEnter();
public delegate void AnimatorExit();
public delegate void AnimatorUpdate();
