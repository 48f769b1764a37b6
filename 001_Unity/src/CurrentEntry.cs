/*
 * Declares a five-member enum whose values run from 0 to 4.
 */
using System.Security.Cryptography;

using UnityEngine;

	public enum CurrentEntry
	{
		Entry1 = 0,
		Entry2 = 1,
		Entry3 = 2,
		Entry4 = 3,
		Entry5 = 4,
	}
