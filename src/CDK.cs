/*
 * Generates and checks hyphen-grouped keys. Seq seeds a RandomStream from a number and draws 15
 * characters from a32 in three hyphenated groups of five. Chck folds the first ten key characters
 * into a number, runs Seq on it, and accepts the key only if those characters followed by Seq's
 * output equal the whole key.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
	
 
[System.Serializable]
public class CDK
{
 	[System.NonSerialized]
	public static string a32 = "YRST23A8HCDBVX4W5PUJKM6ZQ7EFGN9L";
	
	public static string Seq(ulong n)
	{
		string u = string.Empty;
		if(n < 492540) n += 271969;
		RandomStream rs = RandomStream.FromState(n);
		
		for(int i = 3; i <= 5; i++) {
			for(int j = 1; j <= 5; j++) {
				
				int o = rs.Next(109331) % 32;
				u = u + a32[o];
				
			}if(i != 5) u = u + "-";
		}
		
		return u;
	}
	
	public static bool Chck(string k)
	{
		k = k.ToUpper().Replace("-", string.Empty);
		
		ulong n = 5263;
		
		int i = 0;
		
		for(int f = 1; f <= 2; f++) {
		for(int e = 1; e <= 5; e++) {
			
			// Positions past the key's end count as 3. A key shorter than ten characters fails,
			// because its prefix plus 15 generated characters is longer than the key.
			int q = (i >= k.Length) ? 3 : a32.IndexOf(k[i]);
			
			if(q < 0) q = 7;
			if(i < k.Length) i++;
			
			n = (n * 32) + (ulong)q + 291;
			
		}}
		
		return k.Substring(0, i) + Seq(n).Replace("-", string.Empty) == k;
	}
}
