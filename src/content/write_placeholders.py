#!/usr/bin/env python3
# Writes placeholder content, in place of the real texture and XACT project: a blank white texture and 96 sine tones.
"""Usage: write_placeholders.py OUTPUT_FOLDER. Writes content/texture/KeyboardInstrument.xnb and
content/audio/{KeyboardInstrument.xgs, Sound Bank.xsb, Wave Bank.xwb} in the layouts MonoGame's readers take."""
import math, os, struct, sys
from array import array

KEYS = 96
RATE = 22050
SECONDS = 3
BANK_NAME = b'Wave Bank'


def texture():
  # One type reader, no shared resources, then a 512x512 Color texture of one level, all white.
  reader = b'Microsoft.Xna.Framework.Content.Texture2DReader'
  body = bytes([1, len(reader)]) + reader + struct.pack('<i', 0) + bytes([0, 1])
  body += struct.pack('<5i', 0, 512, 512, 1, 512 * 512 * 4) + b'\xff' * (512 * 512 * 4)
  return b'XNBd' + bytes([5, 0]) + struct.pack('<I', 10 + len(body)) + body


def settings():
  # One category without instance limit, the public cue-instance variable Volume (0 to 1, initially 1)
  # and one RPC curve from Volume to the sound's volume, in hundredths of a dB: 0 is -96 dB, 1 is 0 dB.
  category = struct.pack('<BHHBHBB', 0xFF, 0, 0, 0, 0, 0xB4, 0)
  variable = struct.pack('<Bfff', 0x01 | 0x04, 1, 0, 1)
  names = b'Global\0', b'Volume\0'
  curve = struct.pack('<HBHffBffB', 0, 2, 0, 0, -9600, 0, 1, 0, 0)
  o_category = 77
  o_variable = o_category + len(category)
  o_names = o_variable + len(variable), o_variable + len(variable) + len(names[0])
  o_curve = o_names[1] + len(names[1])
  header = struct.pack('<IHHHIIB7H11I', 0x46534758, 0, 42, 0, 0, 0, 0, 1, 1, 0x16, 0x16, 1, 0, 0,
                       o_category, o_variable, 0, 0, 0, 0, o_names[0], o_names[1], o_curve, 0, 0)
  return header + category + variable + b''.join(names) + curve, o_curve


def sound_bank(o_curve):
  # Simple cues "0" to "95", cue k playing wave k with the Volume curve, named by its offset in the settings.
  names = b''.join(b'%d\0' % k for k in range(KEYS))
  o_banks = 74
  o_names = o_banks + 64
  o_cues = o_names + len(names)
  o_sounds = o_cues + KEYS * 5
  header = struct.pack('<IHHHIIB4HB3H10I', 0x4B424453, 0, 43, 0, 0, 0, 0, KEYS, 0, 0, KEYS, 1, KEYS, len(names), 0,
                       o_cues, 0, o_names, 0, 0, 0, o_banks, 0, 0, o_sounds)
  cues = b''.join(struct.pack('<BI', 0, o_sounds + k * 19) for k in range(KEYS))
  sounds = b''.join(struct.pack('<BHBhBHHBHBI', 0x02, 0, 0xB4, 0, 0, 0, k, 0, 7, 1, o_curve) for k in range(KEYS))
  return header + BANK_NAME.ljust(64, b'\0') + names + cues + sounds


def wave_bank():
  # Wave k: mono 16-bit PCM, a sine at key k's equal-tempered pitch (key 57 is A 440 Hz).
  count = RATE * SECONDS
  waves = []
  for k in range(KEYS):
    step = 2 * math.pi * 440 * 2 ** ((k - 57) / 12) / RATE
    waves.append(array('h', (int(12000 * math.sin(step * i)) for i in range(count))).tobytes())
  size = count * 2
  o_data, o_meta = 52, 52 + 96
  o_waves = o_meta + KEYS * 24
  header = b'WBND' + struct.pack('<2I10I', 46, 44, o_data, 96, o_meta, KEYS * 24, 0, 0, 0, 0, o_waves, KEYS * size)
  data = struct.pack('<2I64s3I', 0, KEYS, BANK_NAME, 24, 0, 4).ljust(96, b'\0')
  fmt = 0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31
  meta = b''.join(struct.pack('<6I', 0, fmt, k * size, size, 0, 0) for k in range(KEYS))
  return header + data + meta + b''.join(waves)


def write(folder, name, data):
  os.makedirs(os.path.join(folder, os.path.dirname(name)), exist_ok=True)
  with open(os.path.join(folder, name), 'wb') as f:
    f.write(data)


if __name__ == '__main__':
  folder = sys.argv[1]
  xgs, o_curve = settings()
  write(folder, 'content/texture/KeyboardInstrument.xnb', texture())
  write(folder, 'content/audio/KeyboardInstrument.xgs', xgs)
  write(folder, 'content/audio/Sound Bank.xsb', sound_bank(o_curve))
  write(folder, 'content/audio/Wave Bank.xwb', wave_bank())
