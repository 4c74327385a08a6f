// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredTypes): the Obscured* wrappers hold their values plainly (no encryption).
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Equals and GetHashCode are not overridden here, so two instances holding the same text are
    /// unequal as objects, unlike ACTk's ObscuredString, which compares the held strings.
    /// </summary>
    public sealed class ObscuredString
    {
        readonly string value;
        ObscuredString(string value) { this.value = value; }
        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.value;
        public override string ToString() => value;
    }

    public struct ObscuredBool
    {
        bool value;
        public static implicit operator ObscuredBool(bool value) => new ObscuredBool { value = value };
        public static implicit operator bool(ObscuredBool value) => value.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredInt
    {
        int value;
        public static implicit operator ObscuredInt(int value) => new ObscuredInt { value = value };
        public static implicit operator int(ObscuredInt value) => value.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredFloat
    {
        float value;
        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat { value = value };
        public static implicit operator float(ObscuredFloat value) => value.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredLong
    {
        long value;
        public static implicit operator ObscuredLong(long value) => new ObscuredLong { value = value };
        public static implicit operator long(ObscuredLong value) => value.value;
        public override string ToString() => value.ToString();
    }

    public struct ObscuredULong
    {
        ulong value;
        public static implicit operator ObscuredULong(ulong value) => new ObscuredULong { value = value };
        public static implicit operator ulong(ObscuredULong value) => value.value;
        public override string ToString() => value.ToString();
    }
}
