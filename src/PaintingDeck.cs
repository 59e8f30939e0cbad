using System;

namespace TalbeVio;

/// <summary>
/// A shuffled no-repeat play order. Exhausting the deck shuffles it again, but its first
/// item cannot be the previous painting when the deck holds more than one.
/// </summary>
sealed class PaintingDeck
{
    private readonly Random random = new();
    private int[] order = Array.Empty<int>();
    private int next;
    private int previous = -1;

    internal void Reset(int count)
    {
        // The array is reused when the size matches; Shuffle rebuilds its contents.
        if (order.Length != count) order = new int[count];
        previous = -1;
        // Setting next to count forces a shuffle on the next Draw, and clearing previous lifts the
        // no-repeat rule for that shuffle.
        next = count;
    }

    internal int Draw()
    {
        if (next == order.Length) Shuffle();
        return previous = order[next++];
    }

    private void Shuffle()
    {
        for (int i = 0; i < order.Length; i++) order[i] = i;
        // Fisher–Yates shuffle: every order is equally likely.
        for (int i = order.Length - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (order[i], order[j]) = (order[j], order[i]);
        }

        if (order.Length > 1 && order[0] == previous)
        {
            // Swapping with a slot from 1 on means a different painting always leads.
            int j = random.Next(1, order.Length);
            (order[0], order[j]) = (order[j], order[0]);
        }

        next = 0;
    }
}
