/*
 * Generates pseudo-random numbers from four 64-bit state words. A constructor fills them by
 * chaining splitmix64 from one seed, supplied or read from the system cryptographic generator;
 * each public method then takes one xoshiro256ss output, which also advances the state, and
 * reshapes it into bytes, integers or a fraction.
 */
namespace pelnoren;

using System;
using System.Security.Cryptography;

public class Shion{
    // setting up prng
    private ulong[] state;

    public Shion(){
        RandomNumberGenerator rng = RandomNumberGenerator.Create();
        byte[] randomNumber = new byte[8];
        rng.GetBytes(randomNumber,0,8);
        ulong seed = BitConverter.ToUInt64(randomNumber,0);
        xorshift256_init(seed);
    }

    public Shion(ulong seed){
        xorshift256_init(seed);
    }
    // shion API
    public int next32mm(int min, int max){
        // Maps the draw onto min..max: min 0, max 10, number 2147483648 gives about 5.0000,
        // truncated to 5; max needs number 4294967295.
        uint number = next32();
        double range = (max - min) / 4294967295.0;
        return (int)(min + (number * range));
    }

    public byte[] next8(){
        ulong number = xoshiro256ss();
        return BitConverter.GetBytes(number);
    }

    public uint next32(){
        byte[] intermediate = next8();
        // Uses the first four of the output's eight bytes.
        return BitConverter.ToUInt32(intermediate,0);
    }
    public ulong next64(){
        return xoshiro256ss();
    }
    public double next01(){
        ulong number = xoshiro256ss();
        return number / 18446744073709551616.0;
    }

    // prng algo
    ulong splitmix64(ulong partialstate){
        partialstate += 0x9e3779b97f4a7c15;
        partialstate = (partialstate ^ (partialstate >> 30)) * 0xbf58476d1ce4e5b9;
        partialstate = (partialstate ^ (partialstate >> 27)) * 0x94d049bb133111eb;
        return partialstate ^ (partialstate >> 31);
    }

    void xorshift256_init(ulong seed){
        state = new ulong[4];
        state[0] = splitmix64(seed);
        state[1] = splitmix64(state[0]);
        state[2] = splitmix64(state[1]);
        state[3] = splitmix64(state[2]);
    }

    ulong rotl64(ulong x, int k){
        return (x << k) | (x >> (64 - k));
    }

    ulong xoshiro256ss(){
        // The output is taken from state[1] before the state words are updated.
        ulong result = rotl64(state[1] * 5, 7) * 9;
        ulong t = state[1] << 17;

        state[2] ^= state[0];
        state[3] ^= state[1];
        state[1] ^= state[2];
        state[0] ^= state[3];

        state[2] ^= t;
        state[3] = rotl64(state[3], 45);

        return result;
    }
}
