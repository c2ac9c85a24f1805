/*
 * Attribute that tags code with an UpdaterPriority value, fixed at construction and readable
 * afterwards.
 */
using System;

namespace Alvono.Forms.Interfaces
{
    public class UpdaterPriorityAttribute : Attribute
    {
        public UpdaterPriority UpdaterPriority { get; private set; }

        public UpdaterPriorityAttribute(UpdaterPriority updaterPriority)
        {
            this.UpdaterPriority = updaterPriority;
        }  
    }

}
