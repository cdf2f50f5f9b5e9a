using System;

//Exceptions and Errors for entire project
public class InvalidSizeError : Exception
{
    /// <summary>
    /// Thrown when a shape builder gets an unsupported size, such as an even size for square or
    /// star areas.
    /// </summary>
    public InvalidSizeError(string message)
        : base(message)
    {
    }
}

public class InvalidParameterError : Exception
{
    /// <summary>
    /// Thrown when a required argument is missing, such as Orientation.none for lines and cones.
    /// </summary>
    public InvalidParameterError(string message)
        : base(message)
    {
    }
}
