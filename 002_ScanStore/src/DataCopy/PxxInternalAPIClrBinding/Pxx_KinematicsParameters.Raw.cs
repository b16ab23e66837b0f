using System;

namespace DataCopy.PxxInternalAPIClrBinding
{
    public partial class Pxx_KinematicsParameters
    {
        /// <summary>
        /// The native layout, as passed to Pxx_LookupTableGenerator_SetKinematicParameters.
        /// </summary>
        public Pxx_KinematicsParametersRaw Raw { get { return raw; } }

        /// <summary>
        /// The four intensity normalization reference values in the raw struct's fixed buffer.
        /// </summary>
        public unsafe float[] intensityNormalizationReferencePoints
        {
            set
            {
                if (value.Length != 4)
                {
                    throw new ArgumentException("invalid size");
                }
                fixed (Pxx_KinematicsParametersRaw* pThis = &raw)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        pThis->Coefficients[i] = value[i];
                    }
                }
            }
        }
    }
}
