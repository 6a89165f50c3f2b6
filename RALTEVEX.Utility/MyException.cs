/*
 * Defines an exception type that only carries a message string, passed to Exception.
 */
using System;

namespace RALTEVEX.Utility
{
    public class MyException: Exception
    {
        public MyException(string strErr) : base(strErr) { }
    }
}
