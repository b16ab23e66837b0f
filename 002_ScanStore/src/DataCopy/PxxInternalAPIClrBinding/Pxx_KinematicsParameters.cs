/*
 * Gives managed code a view over the native kinematics parameter block,
 * Pxx_KinematicsParametersRaw. Every property reads or writes a field of the single raw struct, so
 * values set through properties are exactly what the native layout holds. One constructor wraps an
 * existing raw block. The other fills the block from KinematicParameters through the same property
 * setters, narrowing doubles to float. The L property copies between a three-element array and the
 * three separate raw fields L0, L1 and L2.
 */
using DataCopy.PxxInternalAPIClrBinding;
using Alrinor.Scanning.Control;
using System;

namespace DataCopy.PxxInternalAPIClrBinding
{
    public partial class Pxx_KinematicsParameters
    {
        /// <summary>
        /// This is a struct held by value, not a reference: the first constructor stores a copy,
        /// and every property works on this one copy.
        /// </summary>
        internal Pxx_KinematicsParametersRaw raw;

        public Pxx_KinematicsParameters(Pxx_KinematicsParametersRaw rawParameters)
        {
            raw = rawParameters;
        }

        /// <summary>
        /// raw starts as an all-zero struct, and each assignment below goes through a property
        /// setter into it. Any raw field that no setter here touches stays zero.
        /// </summary>
        public Pxx_KinematicsParameters(KinematicParameters kinParams)
        {
            var baseTemp = kinParams.BaseTemperature;
            // Casting from double to float drops precision: a base temperature of 20.123456789 °C
            // is stored as about 20.123457.
            calibrationTemperatureInCelsius = (float)baseTemp.Celsius;

            lambda1 = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.Lam1AtBaseTemperature,
                user_offset = (float)kinParams.Lam1UserAtBaseTemperature,
                delta_p = (float)kinParams.Lam1DeltaP
            };
            lambda2 = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.Lam2AtBaseTemperature,
                user_offset = (float)kinParams.Lam2UserAtBaseTemperature,
                delta_p = (float)kinParams.Lam2DeltaP
            };
            mu = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.MuAtBaseTemperature,
                user_offset = (float)kinParams.MuUserAtBaseTemperature,
                delta_p = (float)kinParams.MuDeltaP
            };
            eps = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.EpsAtBaseTemperature,
                user_offset = (float)kinParams.EpsUserAtBaseTemperature,
                delta_p = (float)kinParams.EpsDeltaP
            };

            // deltaElevation takes no value from KinematicParameters and is set to all zeros.
            deltaElevation = new Pxx_TemperatureDependentParameter { offset = 0f, user_offset = 0f, delta_p = 0f };

            s_oy = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.SoyAtBaseTemperature,
                user_offset = (float)kinParams.SoyUserAtBaseTemperature,
                delta_p = (float)kinParams.SoyDeltaP
            };
            m_ox = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.MoxAtBaseTemperature,
                user_offset = (float)kinParams.MoxUserAtBaseTemperature,
                delta_p = (float)kinParams.MoxDeltaP
            };
            // This goes through the L setter, so the array must have exactly three entries. Index
            // 0 is zero, and indices 1 and 2 take the Ls2 and Ls3 values, which land in raw.L1 and
            // raw.L2.
            L = new Pxx_TemperatureDependentParameter[3]
            {
                new Pxx_TemperatureDependentParameter { offset = 0f, user_offset = 0f, delta_p = 0f },
                new Pxx_TemperatureDependentParameter
                {
                    offset = (float)kinParams.Ls2AtBaseTemperature,
                    user_offset = (float)kinParams.Ls2UserAtBaseTemperature,
                    delta_p = (float)kinParams.Ls2DeltaP
                },
                new Pxx_TemperatureDependentParameter
                {
                    offset = (float)kinParams.Ls3AtBaseTemperature,
                    user_offset = (float)kinParams.Ls3UserAtBaseTemperature,
                    delta_p = (float)kinParams.Ls3DeltaP
                }
            };
            rangeOffset = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.RngOffAtBaseTemperature,
                user_offset = (float)kinParams.RngOffUserAtBaseTemperature,
                delta_p = (float)kinParams.RngOffDeltaP
            };
            rangeScale = new Pxx_TemperatureDependentParameter
            {
                offset = (float)kinParams.RngSclAtBaseTemperature,
                user_offset = (float)kinParams.RngSclUserAtBaseTemperature,
                delta_p = (float)kinParams.RngSclDeltaP
            };
            // These four reference points are fixed and do not depend on kinParams.
            intensityNormalizationReferencePoints = new float[4] { 0, 0, 1, 1 };
        }

        /// <summary>
        /// Pxx_TemperatureDependentParameter is a struct, because it sits inside raw, which is
        /// pinned with a pointer. Getters therefore return copies, so to change one member, assign
        /// a whole modified value back.
        /// </summary>
        public Pxx_TemperatureDependentParameter lambda1 { get => raw.lambda1; set => raw.lambda1 = value; }
        public Pxx_TemperatureDependentParameter lambda2 { get => raw.lambda2; set => raw.lambda2 = value; }
        public Pxx_TemperatureDependentParameter mu { get => raw.mu; set => raw.mu = value; }
        public Pxx_TemperatureDependentParameter eps { get => raw.eps; set => raw.eps = value; }
        public Pxx_TemperatureDependentParameter s_oy { get => raw.s_oy; set => raw.s_oy = value; }
        public Pxx_TemperatureDependentParameter deltaElevation { get => raw.deltaElevation; set => raw.deltaElevation = value; }
        public Pxx_TemperatureDependentParameter m_ox { get => raw.m_ox; set => raw.m_ox = value; }
        public Pxx_TemperatureDependentParameter rangeScale { get => raw.rangeScale; set => raw.rangeScale = value; }
        public Pxx_TemperatureDependentParameter rangeOffset { get => raw.rangeOffset; set => raw.rangeOffset = value; }
        public unsafe Pxx_TemperatureDependentParameter[] L
        {
            get
            {
                // raw is a field inside a class object, so its address is only stable while it is
                // pinned by fixed.
                fixed (Pxx_KinematicsParametersRaw* pThis = &raw)
                {
                    // A new array is built on every read, and changing its elements does not write
                    // back into raw. Assign the whole array to L to apply changes.
                    return new Pxx_TemperatureDependentParameter[3] {
                            pThis->L0,
                            pThis->L1,
                            pThis->L2,
                    };
                }
            }
            set
            {
                fixed (Pxx_KinematicsParametersRaw* pThis = &raw)
                {
                    // The length is checked before any field is written, so an array of the wrong
                    // size leaves L0, L1 and L2 untouched.
                    if (value.Length != 3)
                    {
                        throw new ArgumentException("invalid size");
                    }
                    pThis->L0 = value[0];
                    pThis->L1 = value[1];
                    pThis->L2 = value[2];
                }
            }
        }
        public float calibrationTemperatureInCelsius { get => raw.calibrationTemperatureInCelsius; set => raw.calibrationTemperatureInCelsius = value; }
    }
}
