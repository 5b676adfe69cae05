/*
 * Plain data record sent with Salsa_OnTalkStatusChanged, naming the talker, its talking state and
 * clip.
 */
using System;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class SalsaStatus {
		public UnityEngine.Object instance{get; set;}
		public string talkerName{get; set;}
		public bool isTalking{get; set;}
		public string clipName{get; set;}
	}
}
