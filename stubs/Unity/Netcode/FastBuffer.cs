// Stand-in for Unity.Netcode's buffers and serialization: FastBufferWriter/Reader really write and read bytes; network variables and object references.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
    public struct FixedString32Bytes { private string v; public FixedString32Bytes(string s) { v = s; } public override string ToString() => v ?? ""; public static implicit operator FixedString32Bytes(string s) => new FixedString32Bytes(s); }
    public struct FixedString64Bytes { private string v; public FixedString64Bytes(string s) { v = s; } public override string ToString() => v ?? ""; public static implicit operator FixedString64Bytes(string s) => new FixedString64Bytes(s); }
    public struct FixedString128Bytes { private string v; public FixedString128Bytes(string s) { v = s; } public override string ToString() => v ?? ""; public static implicit operator FixedString128Bytes(string s) => new FixedString128Bytes(s); }
}

namespace Unity.Netcode
{
    public struct FastBufferWriter : IDisposable
    {
        public struct ForPrimitives { }
        public struct ForStructs { }
        public struct ForNetworkSerializable { }

        internal MemoryStream stream;

        /// <summary>
        /// Size, allocator and maxSize are ignored here, and the stream grows without limit. In
        /// Unity.Netcode the buffer is allocated at size and can grow only up to maxSize.
        /// </summary>
        public FastBufferWriter(int size, Collections.Allocator allocator, int maxSize = -1) { stream = new MemoryStream(Math.Max(size, 0)); }

        public int Length => (int)(stream?.Length ?? 0);
        public int Position => (int)(stream?.Position ?? 0);
        /// <summary>
        /// Capacity equals the written length in this stub. In Unity.Netcode it is the size
        /// allocated for the buffer.
        /// </summary>
        public int Capacity => Length;
        public bool IsInitialized => stream != null;
        public void Dispose() { }
        /// <summary>
        /// Always true in this stub. Unity.Netcode returns false when the bytes would not fit
        /// within the buffer's maximum size.
        /// </summary>
        public bool TryBeginWrite(int bytes) => true;
        public byte[] ToArray() => stream.ToArray();

        public void WriteBytes(byte[] value, int size = -1, int offset = 0) => stream.Write(value, offset, size < 0 ? value.Length - offset : size);
        public void WriteBytesSafe(byte[] value, int size = -1, int offset = 0) => WriteBytes(value, size, offset);
        public void WriteByte(byte value) => stream.WriteByte(value);
        public void WriteByteSafe(byte value) => stream.WriteByte(value);

        public void WriteValueSafe<T>(in T value, ForPrimitives unused = default) where T : unmanaged => WriteValue(value);
        public void WriteValueSafe<T>(T[] value, ForPrimitives unused = default) where T : unmanaged { WriteValue(value.Length); foreach (var v in value) WriteValue(v); }
        public void WriteValueSafe(in Vector3 value) => WriteValue(value);
        public void WriteValueSafe(in Quaternion value) => WriteValue(value);
        public void WriteValueSafe(in Color value) => WriteValue(value);

        /// <summary>
        /// The length is written as an int byte count and the text as UTF-8 or ASCII. Unity.Netcode
        /// writes the character count and then the characters, so only this stub's reader reads
        /// this layout back.
        /// </summary>
        public void WriteValueSafe(string s, bool oneByteChars = false)
        {
            var bytes = oneByteChars ? Encoding.ASCII.GetBytes(s) : Encoding.UTF8.GetBytes(s);
            WriteValue(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteValue(string s, bool oneByteChars = false) => WriteValueSafe(s, oneByteChars);

        public void WriteNetworkSerializable<T>(in T value) where T : INetworkSerializable
        {
            var copy = value;
            copy.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(this)));
        }

        public void WriteValueSafe<T>(in T value, ForNetworkSerializable unused = default) where T : INetworkSerializable => WriteNetworkSerializable(value);

        public unsafe void WriteValue<T>(in T value, ForPrimitives unused = default) where T : unmanaged
        {
            var span = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(new[] { value }));
            stream.Write(span);
        }
    }

    public struct FastBufferReader : IDisposable
    {
        private readonly MemoryStream stream;

        /// <summary>
        /// Length and offset are ignored here, and the reader gets a copy of everything written.
        /// Unity.Netcode honours both.
        /// </summary>
        public FastBufferReader(FastBufferWriter writer, Collections.Allocator allocator = Collections.Allocator.Temp, int length = -1, int offset = 0) { stream = new MemoryStream(writer.ToArray()); }
        public FastBufferReader(byte[] buffer, Collections.Allocator allocator, int length = -1, int offset = 0) { stream = new MemoryStream(buffer, offset, length < 0 ? buffer.Length - offset : length); }

        public int Length => (int)stream.Length;
        public int Position => (int)stream.Position;
        public bool IsInitialized => stream != null;
        public void Dispose() { }
        public bool TryBeginRead(int bytes) => stream.Length - stream.Position >= bytes;
        public void Seek(int position) => stream.Position = position;

        public void ReadBytes(ref byte[] value, int size, int offset = 0) => stream.Read(value, offset, size);
        public void ReadBytesSafe(ref byte[] value, int size, int offset = 0) => ReadBytes(ref value, size, offset);
        public void ReadByte(out byte value) => value = (byte)stream.ReadByte();
        /// <summary>
        /// At the end of the stream this gives 255 instead of throwing, while Unity.Netcode's
        /// ReadByteSafe throws when reading past the end.
        /// </summary>
        public void ReadByteSafe(out byte value) => ReadByte(out value);

        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged => ReadValue(out value);
        public void ReadValueSafe<T>(out T[] value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged { ReadValue(out int n); value = new T[n]; for (int i = 0; i < n; i++) ReadValue(out value[i]); }
        public void ReadValueSafe(out Vector3 value) => ReadValue(out value);
        public void ReadValueSafe(out Quaternion value) => ReadValue(out value);
        public void ReadValueSafe(out Color value) => ReadValue(out value);

        public void ReadValueSafe(out string s, bool oneByteChars = false)
        {
            ReadValue(out int n);
            var bytes = new byte[n];
            stream.Read(bytes, 0, n);
            s = oneByteChars ? Encoding.ASCII.GetString(bytes) : Encoding.UTF8.GetString(bytes);
        }

        public void ReadValue(out string s, bool oneByteChars = false) => ReadValueSafe(out s, oneByteChars);

        public void ReadNetworkSerializable<T>(out T value) where T : INetworkSerializable, new()
        {
            value = new T();
            value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(this)));
        }

        public void ReadValueSafe<T>(out T value, FastBufferWriter.ForNetworkSerializable unused = default) where T : INetworkSerializable, new() => ReadNetworkSerializable(out value);

        public void ReadValue<T>(out T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged
        {
            var buffer = new T[1];
            var bytes = MemoryMarshal.AsBytes(new Span<T>(buffer));
            stream.ReadExactly(bytes);
            value = buffer[0];
        }
    }

    /// <summary>Variable-length integers (7 bits a byte), as the package packs them.</summary>
    public static class BytePacker
    {
        public static void WriteValueBitPacked(FastBufferWriter writer, ulong value) { do { byte b = (byte)(value & 0x7F); value >>= 7; if (value != 0) b |= 0x80; writer.WriteByte(b); } while (value != 0); }
        public static void WriteValueBitPacked(FastBufferWriter writer, long value) => WriteValueBitPacked(writer, (ulong)((value << 1) ^ (value >> 63)));
        public static void WriteValueBitPacked(FastBufferWriter writer, uint value) => WriteValueBitPacked(writer, (ulong)value);
        public static void WriteValueBitPacked(FastBufferWriter writer, int value) => WriteValueBitPacked(writer, (long)value);
        public static void WriteValueBitPacked(FastBufferWriter writer, ushort value) => WriteValueBitPacked(writer, (ulong)value);
        public static void WriteValueBitPacked(FastBufferWriter writer, short value) => WriteValueBitPacked(writer, (long)value);
        public static void WriteValuePacked<T>(FastBufferWriter writer, T value) where T : unmanaged => writer.WriteValue(value);
    }

    public static class ByteUnpacker
    {
        public static void ReadValueBitPacked(FastBufferReader reader, out ulong value)
        {
            value = 0;
            for (int shift = 0; ; shift += 7)
            {
                reader.ReadByte(out byte b);
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) break;
            }
        }

        public static void ReadValueBitPacked(FastBufferReader reader, out long value) { ReadValueBitPacked(reader, out ulong u); value = (long)(u >> 1) ^ -(long)(u & 1); }
        public static void ReadValueBitPacked(FastBufferReader reader, out uint value) { ReadValueBitPacked(reader, out ulong u); value = (uint)u; }
        public static void ReadValueBitPacked(FastBufferReader reader, out int value) { ReadValueBitPacked(reader, out long l); value = (int)l; }
        public static void ReadValueBitPacked(FastBufferReader reader, out ushort value) { ReadValueBitPacked(reader, out ulong u); value = (ushort)u; }
        public static void ReadValueBitPacked(FastBufferReader reader, out short value) { ReadValueBitPacked(reader, out long l); value = (short)l; }
        public static void ReadValuePacked<T>(FastBufferReader reader, out T value) where T : unmanaged => reader.ReadValue(out value);
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface IReaderWriter
    {
        bool IsReader { get; }
        bool IsWriter { get; }
        void SerializeValue<T>(ref T value) where T : unmanaged;
        void SerializeValue(ref string s, bool oneByteChars = false);
    }

    public struct BufferSerializerWriter : IReaderWriter
    {
        private FastBufferWriter w;
        public BufferSerializerWriter(FastBufferWriter w) { this.w = w; }
        public bool IsReader => false;
        public bool IsWriter => true;
        public void SerializeValue<T>(ref T value) where T : unmanaged => w.WriteValue(value);
        public void SerializeValue(ref string s, bool oneByteChars = false) => w.WriteValueSafe(s, oneByteChars);
    }

    public struct BufferSerializerReader : IReaderWriter
    {
        private FastBufferReader r;
        public BufferSerializerReader(FastBufferReader r) { this.r = r; }
        public bool IsReader => true;
        public bool IsWriter => false;
        public void SerializeValue<T>(ref T value) where T : unmanaged => r.ReadValue(out value);
        public void SerializeValue(ref string s, bool oneByteChars = false) => r.ReadValueSafe(out s, oneByteChars);
    }

    public struct BufferSerializer<TImpl> where TImpl : IReaderWriter
    {
        private TImpl impl;
        public BufferSerializer(TImpl impl) { this.impl = impl; }
        public bool IsReader => impl.IsReader;
        public bool IsWriter => impl.IsWriter;
        public void SerializeValue<T>(ref T value, FastBufferWriter.ForPrimitives unused = default) where T : unmanaged => impl.SerializeValue(ref value);
        public void SerializeValue(ref string s, bool oneByteChars = false) => impl.SerializeValue(ref s, oneByteChars);
        public void SerializeValue(ref Vector3 value) => impl.SerializeValue(ref value);
        public void SerializeValue(ref Quaternion value) => impl.SerializeValue(ref value);
    }

    public struct NetworkObjectReference
    {
        private ulong id;
        public ulong NetworkObjectId { get => id; internal set => id = value; }
        /// <summary>
        /// A null object gives id 0 here. Unity.Netcode throws ArgumentNullException and also
        /// rejects objects that are not spawned.
        /// </summary>
        public NetworkObjectReference(NetworkObject networkObject) { id = networkObject != null ? networkObject.NetworkObjectId : 0; }
        public NetworkObjectReference(GameObject gameObject) : this(gameObject?.GetComponent<NetworkObject>()) { }

        public bool TryGet(out NetworkObject networkObject, NetworkManager networkManager = null)
        {
            networkObject = null;
            var nm = networkManager ?? NetworkManager.Singleton;
            return nm != null && nm.SpawnManager.SpawnedObjects.TryGetValue(id, out networkObject) && networkObject;
        }

        public static implicit operator NetworkObjectReference(NetworkObject o) => new NetworkObjectReference(o);
        public static implicit operator NetworkObjectReference(GameObject o) => new NetworkObjectReference(o);
        public static implicit operator NetworkObject(NetworkObjectReference r) => r.TryGet(out var o) ? o : null;
        public static implicit operator GameObject(NetworkObjectReference r) => r.TryGet(out var o) ? o.gameObject : null;
    }

    public struct NetworkBehaviourReference
    {
        private NetworkObjectReference obj;
        private ushort behaviourId;
        /// <summary>
        /// A null behaviour is stored as object id 0 and index 0 here, where Unity.Netcode throws
        /// ArgumentNullException.
        /// </summary>
        public NetworkBehaviourReference(NetworkBehaviour b) { obj = new NetworkObjectReference(b?.NetworkObject); behaviourId = b == null ? (ushort)0 : b.NetworkBehaviourId; }

        public bool TryGet<T>(out T behaviour, NetworkManager networkManager = null) where T : NetworkBehaviour
        {
            behaviour = null;
            if (!obj.TryGet(out var no, networkManager)) return false;
            behaviour = no.GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.NetworkObject == no).ElementAtOrDefault(behaviourId) as T;
            return behaviour != null;
        }

        public static implicit operator NetworkBehaviourReference(NetworkBehaviour b) => new NetworkBehaviourReference(b);
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public abstract class NetworkVariableBase { }

    public class NetworkVariable<T> : NetworkVariableBase
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        private T value;

        /// <summary>
        /// Both permissions are ignored in this stub, so any caller can set Value. Unity.Netcode
        /// rejects a write from a client that lacks write permission.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server) { this.value = value; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                var old = this.value;
                this.value = value;
                OnValueChanged?.Invoke(old, value);
            }
        }
    }

    /// <summary>
    /// Changes stay local and raise no event, since this stub has no OnListChanged as
    /// Unity.Netcode's NetworkList does.
    /// </summary>
    public class NetworkList<T> : NetworkVariableBase, IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T item) => items.Add(item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int i) => items.RemoveAt(i);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        public bool SyncPositionX = true, SyncPositionY = true, SyncPositionZ = true, SyncRotAngleX = true, SyncRotAngleY = true, SyncRotAngleZ = true, InLocalSpace;
        /// <summary>
        /// Moves the transform directly from any caller, and the sync flags above are not read.
        /// Unity.Netcode allows Teleport only on the authority and throws elsewhere.
        /// </summary>
        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale) { transform.position = newPosition; transform.rotation = newRotation; transform.localScale = newScale; }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator Animator { get; set; }
        public void SetTrigger(string name) => (Animator ?? GetComponent<Animator>())?.SetTrigger(name);
        public void SetTrigger(int hash) => (Animator ?? GetComponent<Animator>())?.SetTrigger(hash);
        public void ResetTrigger(string name) => (Animator ?? GetComponent<Animator>())?.ResetTrigger(name);
    }

    public class NetworkRigidbody : NetworkBehaviour { }
}
