/*
 * Holds a serialized width and height, read as an aspect ratio and paired with an anchored
 * position; a zero height gives aspect 0.
 */
using UnityEngine;

[System.Serializable]
public class AspectRatioPositionData
{
    [SerializeField] private int _width;
    [SerializeField] private int _height;
    [SerializeField] private Vector2 _anchoredPosition;

    public float aspect => _height != 0 ? (float)_width / (float)_height : 0;

    public Vector2 anchoredPosition => _anchoredPosition;
}
