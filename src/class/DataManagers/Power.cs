/*
 * Keeps a power type together with an ordered list of ints. SetSequence refills the same list in
 * place and ignores null. CopyFrom swaps in a new list copied from another Power and leaves
 * PowerType unchanged.
 */
using System.Collections.Generic;
using System.Linq;

public class Power : IDataObject
{
    /// <summary>
    /// 政治力类型
    /// </summary>
    public ePowerType PowerType;
    /// <summary>
    /// 顺序, 0x0\0x1\0x2\........\0x6
    /// </summary>
    public List<int> Sequence;

    public Power() {
        Sequence = new List<int>();
    }

	public Power(int[] array, ePowerType ept) {
        this.PowerType = ept;
        Sequence = new List<int>(array);
    }

    public void SetSequence(List<int> pNewSeq)
    {
        if(pNewSeq == null)
        {
            return;
        }
        // Refilling in place keeps any reference to Sequence held elsewhere up to date.
        this.Sequence.Clear();
        for(int i = 0; i < pNewSeq.Count; i++)
        {
            this.Sequence.Add(pNewSeq[i]);
        }
    }

	public void CopyFrom(object obj)
	{
        if (obj.GetType() != typeof(Power))
	    {
	        return;
	    }

        Power power = (Power)obj;
        Sequence = null;
        Sequence = new List<int>(power.Sequence.ToArray());
	}
}
