/*
 * Exposes an object's ID, type name, owning project and tag collection.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Tags
{
    public interface ITaggable
    {
        int ID { get; }
        string Type { get; }
        
        Project Project { get; }
        TagCollection Tags { get; }
    }
}
