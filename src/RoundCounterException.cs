/*
 * Plain exception that only forwards an optional message to Exception.
 */
using System;

public class RoundCounterException :Exception{
    public RoundCounterException(string msg) : base(msg) {
    }

    public RoundCounterException() {
    }
}
