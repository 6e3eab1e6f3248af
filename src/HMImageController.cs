/*
 * Declares a delegate that takes an HMImageController and a clicked flag.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void HMImageClosedCallback(HMImageController imageController, bool clicked);
