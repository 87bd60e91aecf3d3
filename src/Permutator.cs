using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A shuffled bag of bools. The first firstFalses draws are false; after them, each round of
/// 'round' draws holds exactly 'trues' trues in random order.
/// </summary>
public class Permutator
{
    private int Trues;
    private int Round;
    private int FirstFalses;
    private List<bool> Bag = new List<bool>();

    public Permutator(int trues, int round, int firstFalses)
    {
        Trues = trues;
        Round = round;
        FirstFalses = firstFalses;
    }

    public bool Next
    {
        get
        {
            if (FirstFalses > 0)
            {
                FirstFalses--;
                return false;
            }

            if (Bag.Count == 0)
            {
                for (int i = 0; i < Round; i++)
                    Bag.Add(i < Trues);
            }

            int index = Random.Range(0, Bag.Count);
            bool value = Bag[index];
            Bag.RemoveAt(index);
            return value;
        }
    }
}
