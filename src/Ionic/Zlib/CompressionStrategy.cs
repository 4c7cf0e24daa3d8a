namespace Ionic.Zlib
{
    /// <summary>
    /// The compression strategy to use.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is used to specify the zlib compression strategy to use when compressing
    /// data. 
    /// </para>
    /// </remarks>
    public enum CompressionStrategy
    {
        /// <summary>
        /// The default strategy is probably the best for normal data.
        /// </summary>
        Default,
        
        /// <summary>
        /// The <c>Filtered</c> strategy is intended to be used most effectively with
        /// data produced by a filter or predictor.  By this definition, filtered data
        /// consists mostly of small values with a somewhat random distribution.  In
        /// this case, the compression algorithm is tuned to compress them better.
        /// </summary>
        Filtered,

        /// <summary>
        /// Use <c>HuffmanOnly</c> to force Huffman encoding only (no string match) 
        /// </summary>
        HuffmanOnly,
    }
}
