/*
 * Pairs an acupoint template with a gem; Reset clears only the gem fields.
 */
using UnityEngine;

public class AcupointInfo
{
	public AcupointTemplate acupointTemlate;

	public string gemId;

	public int gemLv;

	public void Reset()
	{
		this.gemId = null;
		this.gemLv = 0;
	}
}
