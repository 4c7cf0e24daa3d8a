/*
 * Carries one failed call's HTTP code and status, error code, message and per-key detail lists.
 */
using System;
using System.Collections.Generic;

namespace PlayFab
{
    public class PlayFabError
    {
        public Int32 HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}
