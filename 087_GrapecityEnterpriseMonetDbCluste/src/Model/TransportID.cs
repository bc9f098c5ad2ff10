/*
 * Wraps a string identifier in a class that compares, hashes and prints by that string, with
 * implicit conversions to and from string.
 */
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

public class TransportID : IEquatable<TransportID>
{
    string _id;
    internal TransportID(string id)
    {
        this._id = id;
    }
    public string ID
    {
        get { return _id; }
        set
        {
            _id = value;
        }
    }
    public static implicit operator string(TransportID id)
    {
        return id._id;
    }
    public static implicit operator TransportID(string id)
    {
        return new TransportID(id);
    }
    /// <summary>
    /// Static object.Equals returns true when both sides are null and false when only one is,
    /// otherwise it calls the Equals override below.
    /// </summary>
    public static bool operator ==(TransportID? left, TransportID? right)
    {
        return Equals(left, right);
    }
    public static bool operator !=(TransportID? left, TransportID? right)
    {
        return !Equals(left, right);
    }
    public bool Equals(TransportID? other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        var thisTransportID = this;
        var otherTransportID = other;
        // Ordinal string comparison, so two instances wrapping the same text are equal.
        return thisTransportID._id == otherTransportID._id;
    }
    public override bool Equals(object? obj)
    {
        var other = obj as TransportID;
        return this.Equals(other);
    }
    public override int GetHashCode()
    {
        // The constant 391 is XORed with the string's hash, so equal ids give equal hashes.
        return (unchecked(17 * 23) ^ _id.GetHashCode());
    }

    public override string ToString()
    {
        // Uses the implicit string conversion, returning the raw id.
        return this;
    }
}
