namespace Ionic.Zlib
{
    /// <summary>
    /// The values 0-3 follow the deflate progression, from needing more data to finished.
    /// </summary>
    internal enum BlockState
    {
        // block not completed.  Need more input or more output
        NeedMore = 0, 
            
        // block flush performed
        BlockDone = 1, 
            
        // finish started, need only more output at next deflate
        FinishStarted = 2, 
            
        // finish done, accept no more input or output
        FinishDone = 3
    }
}
