/*
 * Attribute that tags a property with an algorithm name, "AES-256-GCM" unless one is passed.
 */
using System;

namespace Privetec.ZenneRel.Data.Entities;

/// <summary>
/// Only one per property; overriding properties in derived classes inherit it.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class EncryptedAttribute : Attribute
{
    public string Algorithm { get; }

    public EncryptedAttribute(string algorithm = "AES-256-GCM")
    {
        Algorithm = algorithm;
    }
}
