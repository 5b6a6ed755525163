// Stand-in for the CRI ADX2 audio plug-in: only the playback handle type that the game's sound
// calls return. No sound is played.
public struct CriAtomExPlayback
{
	public uint id;
	public CriAtomExPlayback(uint id) { this.id = id; }
}
