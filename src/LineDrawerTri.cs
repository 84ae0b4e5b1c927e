/*
 * Plain holder for three public integers a, b and c, all set by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class LineDrawerTri
{
    public int a, b, c;

    public LineDrawerTri(int a, int b, int c)
    {
        this.a = a;
        this.b = b;
        this.c = c;
    }
}
