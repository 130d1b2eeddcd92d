// Stand-in for Code Stage Anti-Cheat Toolkit: CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// An int kept XOR-masked with a per-instance random key; reads give the plain value back.
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		static readonly System.Random keys = new System.Random();

		int hidden;
		int key;

		ObscuredInt(int value)
		{
			key = keys.Next();
			hidden = value ^ key;
		}

		public int value { get { return hidden ^ key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }

		public bool Equals(ObscuredInt other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}
}
