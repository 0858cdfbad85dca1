using System;

internal class IntArrayBuffer
{
  /// <summary>
  /// The number of stored items
  /// </summary>
  public int ItemCount { get; private set; }

  /// <summary>
  /// The buffer starts with 16 zeroed slots. The indexer reads them without consulting ItemCount.
  /// </summary>
  private int[] m_buffer = new int[16];

  /// <summary>
  /// Extracts a previously written value from the buffer
  /// </summary>
  /// <returns>The integer value</returns>
  /// <param name="index">Index of the value within the buffer</param>
  public int this[int index] => m_buffer[index];
}
