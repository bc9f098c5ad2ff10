/*
 * Holds the service provider given at construction and exposes it through IOuterServiceProvider.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace GrapeCity.Enterprise.Storage;

internal class OuterServiceProvider : IOuterServiceProvider
{
    public OuterServiceProvider(IServiceProvider outerServiceProvider)
    {
        OuterServices = outerServiceProvider;
    }

    public IServiceProvider OuterServices { get; }
}
