using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable result arrays for area checks, so a check allocates nothing. Every array handed out
/// by CheckCollisions must be given back with Return.
/// </summary>
public static class ColliderArrayPool
{
    private static int ARRAY_SIZE = 64;
    private static Stack<Collider2D[]> _arrays = new Stack<Collider2D[]>();

    public static (int count, Collider2D[] array) CheckCollisions(Vector2 position, float radius, ContactFilter2D contactFilter)
    {
        Collider2D[] array = _arrays.Count > 0 ? _arrays.Pop() : new Collider2D[ARRAY_SIZE];
        int count = Physics2D.OverlapCircle(position, radius, contactFilter, array);
        return (count, array);
    }

    public static void Return(Collider2D[] array)
    {
        System.Array.Clear(array, 0, array.Length);
        _arrays.Push(array);
    }
}
