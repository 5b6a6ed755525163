/**
    SsInterpolation
    
    補間計算
*/
using System;


// -------------------------------
public class SsInterpolation
{
	/*
		パラメータ↓
		 cur 0.0〜1.0
		 start 開始位置
		 end	終了位置
	*/
	public static float Linear(float cur, float start, float end)
	{
		// cur is not clamped, so values outside 0 to 1 extrapolate past start or end.
		return start + (end - start) * cur;
	}
	
	public static int Linear(float cur, int istart, int iend)
	{
		float start = (float)istart;
		float end = (float)iend;
		// The cast truncates toward zero: cur 0.5 from 0 to 3 gives 1.5, which is returned as 1.
		return (int)(start + (end - start) * cur);
	}

	/// <summary>
	/// fSParamV and fEParamV are taken as absolute values; the tangents are their differences from
	/// the start and end values.
	/// </summary>
	public static float Hermite(float fTime , float fStartV, float fEndV, float fSParamV, float fEParamV)
	{
		float t2;
		float t3;
		float t;
		float ft;
		
		t = fTime;
		t2 = t * t;
		t3 = t2 * t;

		//エルミート補間カーブ
		ft = ( 2 * t3 - 3 * t2 + 1 ) * fStartV + ( -2 * t3 + 3 * t2 ) * fEndV + ( t3 - 2 * t2 + t ) * ( fSParamV - fStartV ) + ( t3 - t2 ) * ( fEParamV - fEndV );

		return ft;
	}

	public static int Hermite(float fTime , int fStartV, int fEndV, float fSParamV, float fEParamV)
	{
		return (int)Hermite(fTime,(float)fStartV, (float)fEndV, fSParamV, fEParamV);
	}

	public static float Bezier(float fTime, float fStartT, float fStartV, float fEndT, float fEndV, float fSParamT, float fSParamV, float fEParamT, float fEParamV)
	{
		// Maps the 0-to-1 time onto the key time axis; the loop then bisects for the curve
		// parameter whose time coordinate matches x.
		float x = (fEndT - fStartT) * fTime + fStartT;
		
		float d = fEndV;
		float div = 0.5f;
		float blend = 0.5f;
		
		for (int i = 0; i < 8; ++i)
		{
			float it = 1.0f - div;
			float it2 = it * it;
			float it3 = it2 * it;
			
			// Control-point times are offsets added to the start and end times, and the value
			// formula below treats the value handles the same way.
			float nx =
				(it3 * fStartT) +
				(3 * it2 * div * (fSParamT + fStartT)) +
				(3 * it * div * div * (fEParamT + fEndT)) +
				(div * div * div * fEndT);
			
			// Step sizes go 0.25, 0.125 and so on down to 0.5/256, which relies on the time
			// coordinate rising with the parameter.
			blend /= 2.0f;
			if (nx > x)
				div -= blend;
			else
				div += blend;
		}
		
		float finalIt = 1.0f - div;
		float finalIt2 = finalIt * finalIt;
		float finalIt3 = finalIt2 * finalIt;
		
		d = (finalIt3 * fStartV) + (3 * finalIt2 * div * (fSParamV + fStartV)) + (3 * finalIt * div * div * (fEParamV + fEndV)) + (div * div * div * fEndV);
		return d;
	}

	public static float Interpolate<T>(SsCurveParams curve, float time, T startValue, T endValue, int startTime, int endTime)
	{
		switch(curve.Type) {
		// Curve types other than the three below hold the start value.
		default: return Convert.ToSingle(startValue);
		case SsInterpolationType.Linear: return Linear(time, Convert.ToSingle(startValue), Convert.ToSingle(endValue));
		case SsInterpolationType.Hermite: return Hermite(time, Convert.ToSingle(startValue), Convert.ToSingle(endValue), curve.StartV, curve.EndV);
		// Only Bezier uses the key times; Hermite and Linear work on the ratio alone.
		case SsInterpolationType.Bezier: return Bezier(time, startTime, Convert.ToSingle(startValue), endTime, Convert.ToSingle(endValue), curve.StartT, curve.StartV, curve.EndT, curve.EndV);
		}
	}
	
	public static int Interpolate(SsCurveParams curve, float time, int startValue, int endValue, int startTime, int endTime)
	{
		return (int)Interpolate(curve, time, (float)startValue, (float)endValue, startTime, endTime);
	}

	public static object InterpolateKeyValue(SsKeyFrameInterface prevKey, SsKeyFrameInterface nextKey, int time)
	{
		if ( prevKey.Curve.IsNone )
		{
			return prevKey.ObjectValue;
		}

		int prevKeyTime = prevKey.Time;
		int nextKeyTime = nextKey.Time;
		float ratio = 0.0f;

		if(prevKeyTime < nextKeyTime){
			// For example, keys at 10 and 20 with time 15 give 0.5; equal or reversed key times
			// leave the ratio at 0, which gives the start value.
			ratio = ((float)(time - prevKeyTime)/(float)(nextKeyTime- prevKeyTime));
		}
		
		// Values that implement SsInterpolatable interpolate themselves; other values must be
		// convertible to float, and a boxed float is returned.
		SsInterpolatable key = prevKey.ObjectValue as SsInterpolatable;
		if ( key == null ) {
			return SsInterpolation.Interpolate(prevKey.Curve, ratio
				, prevKey.ObjectValue
				, nextKey.ObjectValue
				, prevKeyTime, nextKeyTime );
		}
		return key.GetInterpolated(
			  prevKey.Curve, ratio
			, (SsInterpolatable)prevKey.ObjectValue
			, (SsInterpolatable)nextKey.ObjectValue
			, prevKeyTime, nextKeyTime);
	}

};
