// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types (outside code, not here): plain values, no encryption.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        public static ObscuredInt operator ++(ObscuredInt x) { return new ObscuredInt(x.value + 1); }

        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredFloat
    {
        readonly float value;
        ObscuredFloat(float value) { this.value = value; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }

    public struct ObscuredBool
    {
        readonly bool value;
        ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }
}
