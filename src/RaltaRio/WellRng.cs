/*
 * Provides a pseudo-random generator whose 16-word state and index are static, so all callers
 * share one sequence. It also provides a generic holder that stores a value of at most 8 bytes as
 * a 64-bit pattern split into five masked chunks. Set builds the pattern and asks the base class
 * for a region and slot. It then clears the previously valid slot and writes the chunks into the
 * new slot. Get ORs the current slot's chunks back together and converts the pattern to T the same
 * way Set built it.
 */
using System;
using System.Linq;
using System.Text;

namespace RaltaRio
{
  public class WellRng
  { 
    private const int WELLRNG512_TB_NUM = 16;
    private static uint _index = (uint)0;
    /// <summary>
    /// The &amp; 15 masks below keep every index in 0..15, which relies on this table holding 16
    /// words.
    /// </summary>
    private static uint[] _state = new uint[WELLRNG512_TB_NUM] {414664567, 2282248934, 4279200368, 1711684554, 2405801727, 4167216745, 
                                                                1634467795, 376229701, 3608007406, 1308918612, 956543938, 2808555105, 
                                                                1231636301, 1047427035, 2932959818, 3654703836};
    
    public static void WELLINIT()
    {
      System.Random rnd = new System.Random();
      // Only the starting index is randomised and the state words start fixed, so a fresh run
      // begins one of at most 16 sequences.
      _index = (uint)rnd.Next(0, WELLRNG512_TB_NUM);
    }
    /// <summary>
    /// Offsets 13 and 9 read the words 3 and 7 positions below the current index, modulo 16.
    /// </summary>
    public static uint WELLRNG512()
    {
      uint a, b, c, d;
      a = _state[_index];
      c = _state[(_index + 13) & 15];
      b = a ^ c ^ (a << 16) ^ (c << 15);
      c = _state[(_index + 9) & 15];
      c ^= (c >> 11);
      a = _state[_index] = b ^ c;
      d = a ^ ((a << 5) & 0xDA442D20U);
           
      // Adding 15 and masking steps the index down by one with wrap-around, e.g. 0 becomes 15, so
      // the next call starts from the word written here.
      _index = (_index + 15) & 15;           
      a = _state[_index];          
      _state[_index] = a ^ b ^ d ^ (a << 2) ^ (b << 18) ^ (c << 28);
      
      return _state[_index];

    }

  }

  public class CSecureVar<T> : CSecureVarBase where T : IConvertible
  {
    
    /// <summary>
    /// The five masks cover all 64 bits without overlap, so ORing the chunks in Get rebuilds the
    /// exact pattern; e.g. bits 0-1 sit in the second mask and bits 2-7 in the first.
    /// </summary>
    private ulong[] _aw64ChunkAndBit = new ulong[5] { 0xFC, 0xE003, 0xFE1F00, 0xC0FFFF010000, 0xFFFF3F0000000000 };

    public CSecureVar() : base()
    {
    }
    public CSecureVar(T value) : this()
    {
      Set(value);
    }

    public bool Set(T value)
    {
      int iTypeSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
      // Types whose marshaled size exceeds 8 bytes, such as decimal, are rejected and nothing is
      // stored.
      if (iTypeSize > 8)
      {
        return false;
      }
      UInt64 w64vValue = 0;
      if (typeof(T).Equals(typeof(System.Single)))
      {
        float pfValue = Convert.ToSingle(value);
        byte[] vBytes = BitConverter.GetBytes(pfValue);
        uint fValue32 = BitConverter.ToUInt32(vBytes, 0);
        w64vValue = fValue32;
      }
      else if (typeof(T).Equals(typeof(Double)))
      {
        double fValue = Convert.ToDouble(value);
        byte[] vBytes = BitConverter.GetBytes(fValue);
        w64vValue = BitConverter.ToUInt64(vBytes, 0);

      }
      else if (IsSignedInteger())
      {
        // Signed values are sign-extended through long, e.g. -1 becomes 0xFFFFFFFFFFFFFFFF, and
        // Get casts back to long before converting to T.
        w64vValue = unchecked((ulong)Convert.ToInt64(value));
      }
      else
      {
        w64vValue = Convert.ToUInt64(value);
      }
      int iNextRegionIndex;
      int iNextActiveStrgIndex;
      int iNextValidStrgIndex;
      GetStrgIndexToSave(out iNextRegionIndex, out iNextActiveStrgIndex, out iNextValidStrgIndex);

      // When the base class reports -1 for the valid slot, no earlier slot is deactivated.
      if (iNextValidStrgIndex != -1)
      {
        m_pstStrg[iNextRegionIndex, iNextValidStrgIndex].bActive = false;
      }

      for (int iChunkIndex = 0; iChunkIndex < 5; iChunkIndex++)
      {
        m_pstStrg[iNextRegionIndex, iNextActiveStrgIndex].w64ActiveChunk[iChunkIndex] = (w64vValue & _aw64ChunkAndBit[iChunkIndex]);
      }
      m_pstStrg[iNextRegionIndex, iNextActiveStrgIndex].bActive = true;

      return true;
    }

    private static bool IsSignedInteger()
    {
      TypeCode code = Type.GetTypeCode(typeof(T));
      return code == TypeCode.SByte || code == TypeCode.Int16 || code == TypeCode.Int32 || code == TypeCode.Int64;
    }

    public T Get()
    {
      int iRegionIndex, iActiveStrgIndex;
      GetCurrentStrgIndex(out iRegionIndex, out iActiveStrgIndex);

      ulong w64vRawValue = 0;
      for (int iChunkIndex = 0; iChunkIndex < 5; iChunkIndex++)
      {
        w64vRawValue |= m_pstStrg[iRegionIndex, iActiveStrgIndex].w64ActiveChunk[iChunkIndex];
      }
      if (typeof(T).Equals(typeof(System.Single)))
      {
        // Reads the first four bytes of the pattern as the float, which on a little-endian machine
        // are the low 32 bits written by Set.
        byte[] vTempBytes = BitConverter.GetBytes(w64vRawValue);
        float vi32TempValue = BitConverter.ToSingle(vTempBytes, 0);
        return (T)Convert.ChangeType(vi32TempValue, typeof(T));
      }
      else if (typeof(T).Equals(typeof(Double)))
      {
        byte[] vTempBytes = BitConverter.GetBytes(w64vRawValue);
        double vi64TempValue = BitConverter.ToDouble(vTempBytes, 0);
        return (T)Convert.ChangeType(vi64TempValue, typeof(T));
      }
      else if (IsSignedInteger())
      {
        return (T)Convert.ChangeType(unchecked((long)w64vRawValue), typeof(T));
      }
      else
      {
        return (T)Convert.ChangeType(w64vRawValue, typeof(T));
      }
    }
  }
}
